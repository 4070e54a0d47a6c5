/*
 * Keeps a meeting clerk's agenda data in MySQL. It adds missing columns, creates the agenda
 * tables, and seeds one standard template with its lines, the prep steps and a single settings
 * row. It fills a meeting's agenda from the template chosen for its meeting kind. It also lists,
 * edits, copies and soft-deletes template lines, and reads and saves prep settings. Every command
 * runs on the shared MelronorConnection. Public methods check an id, a permission, EnsureSchema
 * and Open in that order, and stop at the first failure. Errors are logged and turn into an empty
 * list, false or 0 instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace PrineZo
{
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        public const string PurgeSendsSql = @"DELETE FROM clerk_document_sends WHERE document_id = @id;";
        public const string PurgeAttachmentsSql = @"DELETE FROM clerk_document_attachments WHERE document_id = @id;";
        public const string PurgeDocumentSql = @"DELETE FROM clerk_documents WHERE document_id = @id;";

        /// <summary>
        /// Adds columns to tables created elsewhere, then creates each agenda table only if it is
        /// absent. Running it again changes nothing that already exists. All tables use InnoDB with
        /// utf8mb4.
        /// </summary>
        private void EnsureAgendaTables()
        {
            // TryAddColumn is used on tables this method never creates, so those tables must
            // already exist for the new columns to land.
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_meeting_kind_settings", "template_id", "INT NULL");
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_meetings", "calendar_checked_at", "DATETIME NULL");
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_meetings", "calendar_state", "TINYINT NULL");
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_agenda_templates (
                    template_id INT AUTO_INCREMENT PRIMARY KEY,
                    label_key VARCHAR(255) NULL,
                    custom_label VARCHAR(500) NULL,
                    parliamentary_authority VARCHAR(500) NULL,
                    is_seeded TINYINT(1) NOT NULL DEFAULT 0,
                    is_active TINYINT(1) NOT NULL DEFAULT 1
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_agenda_template_items (
                    template_item_id INT AUTO_INCREMENT PRIMARY KEY,
                    template_id INT NOT NULL,
                    section_code TINYINT NOT NULL,
                    sort_order INT NOT NULL,
                    label_key VARCHAR(255) NULL,
                    custom_label VARCHAR(500) NULL,
                    item_type TINYINT NOT NULL,
                    standing_source TINYINT NOT NULL DEFAULT 0,
                    always_show TINYINT(1) NOT NULL DEFAULT 0,
                    is_active TINYINT(1) NOT NULL DEFAULT 1,
                    KEY idx_tmpl_template (template_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_meeting_agenda_items (
                    item_id INT AUTO_INCREMENT PRIMARY KEY,
                    meeting_id INT NOT NULL,
                    section_code TINYINT NOT NULL,
                    sort_order INT NOT NULL,
                    title VARCHAR(1000) NOT NULL,
                    label_key VARCHAR(255) NULL,
                    item_type TINYINT NOT NULL,
                    source TINYINT NOT NULL,
                    standing_source TINYINT NOT NULL DEFAULT 0,
                    source_ref_id INT NULL,
                    document_id INT NULL,
                    carried_from_motion_id INT NULL,
                    KEY idx_agenda_meeting (meeting_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_meeting_motions (
                    motion_id INT AUTO_INCREMENT PRIMARY KEY,
                    meeting_id INT NOT NULL,
                    agenda_item_id INT NOT NULL,
                    parent_motion_id INT NULL,
                    sort_order INT NOT NULL DEFAULT 0,
                    original_text VARCHAR(4000) NOT NULL,
                    final_text VARCHAR(4000) NULL,
                    made_by_person_id INT NULL,
                    made_by_text VARCHAR(500) NULL,
                    seconded_by_person_id INT NULL,
                    seconded_by_text VARCHAR(500) NULL,
                    no_second TINYINT(1) NOT NULL DEFAULT 0,
                    discussion_note VARCHAR(2000) NULL,
                    vote_method TINYINT NULL,
                    result TINYINT NOT NULL DEFAULT 0,
                    referred_to VARCHAR(500) NULL,
                    votes_yes INT NULL,
                    votes_no INT NULL,
                    votes_abstain INT NULL,
                    quorum_state TINYINT NOT NULL DEFAULT 0,
                    quorum_voting_present INT NULL,
                    quorum_needed INT NULL,
                    source TINYINT NOT NULL DEFAULT 0,
                    confirmed TINYINT(1) NOT NULL DEFAULT 0,
                    confirmed_by INT NULL,
                    confirmed_at DATETIME NULL,
                    carried_to_meeting_id INT NULL,
                    carried_from_motion_id INT NULL,
                    KEY idx_motion_meeting (meeting_id),
                    KEY idx_motion_item (agenda_item_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            // One row per prep step id. SavePrepConfig upserts ids 0 to 5 and uses the id as the
            // sort order.
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_prep_step_settings (
                    step_id TINYINT NOT NULL PRIMARY KEY,
                    is_active TINYINT(1) NOT NULL DEFAULT 1,
                    sort_order INT NOT NULL,
                    notice_days INT NULL
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            // The composite key allows at most one done-state row per step for each meeting.
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_meeting_prep_steps (
                    meeting_id INT NOT NULL,
                    step_id TINYINT NOT NULL,
                    done TINYINT(1) NOT NULL DEFAULT 0,
                    done_by INT NULL,
                    done_at DATETIME NULL,
                    PRIMARY KEY (meeting_id, step_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            // Holds a single row with settings_id 1. SeedAgenda inserts that row, and
            // ReadPrepConfig reads it back by that id.
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_agenda_settings (
                    settings_id INT NOT NULL PRIMARY KEY,
                    default_vote_method TINYINT NOT NULL DEFAULT 0,
                    notice_days INT NOT NULL DEFAULT 7,
                    motion_reader TINYINT NOT NULL DEFAULT 0
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            // CREATE TABLE IF NOT EXISTS leaves an existing table as it is. A settings table made
            // without motion_reader therefore only gains the column through this call.
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_agenda_settings", "motion_reader", "TINYINT NOT NULL DEFAULT 0");
            WidenHostedText("clerk_agenda_templates");
            WidenHostedText("clerk_agenda_template_items");
            WidenHostedText("clerk_meeting_agenda_items");
            WidenHostedText("clerk_meeting_motions");
            WidenHostedText("clerk_prep_step_settings");
            WidenHostedText("clerk_meeting_prep_steps");
            WidenHostedText("clerk_agenda_settings");
            // Both ids default to 0 and are part of the primary key. A row can name only a motion
            // or only a document, and the same triple cannot be stored twice.
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_agenda_dismissals (
                    meeting_id INT NOT NULL,
                    motion_id INT NOT NULL DEFAULT 0,
                    document_id INT NOT NULL DEFAULT 0,
                    PRIMARY KEY (meeting_id, motion_id, document_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            // The primary key stops one document from being linked twice to the same agenda item.
            // The meeting_id index serves lookups by meeting.
            Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_agenda_item_documents (
                    item_id INT NOT NULL,
                    meeting_id INT NOT NULL,
                    document_id INT NOT NULL,
                    PRIMARY KEY (item_id, document_id),
                    KEY idx_agenda_doc_meeting (meeting_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
            WidenHostedText("clerk_meetings");
        }

        /// <summary>
        /// Each step checks first and then inserts, so repeated runs add nothing twice. It finds or
        /// creates the seeded template, fills its lines only while it has none, seeds prep steps,
        /// and adds settings row 1 if missing. A failure stops the remaining steps and is logged,
        /// not thrown.
        /// </summary>
        private void SeedAgenda()
        {
            try
            {
                int templateId = SeededTemplateId();
                // A result of 0 or less means no seeded template was found, so one is created and
                // marked seeded and active.
                if (templateId <= 0)
                {
                    using (MySqlCommand insert = new MySqlCommand(
                        @"
                        INSERT INTO clerk_agenda_templates (label_key, parliamentary_authority, is_seeded, is_active)
                        VALUES (@label, @authority, 1, 1);", MelronorConnection))
                    {
                        // Both values are stored as text keys, not display text: label_key gets
                        // the template key and parliamentary_authority gets the authority key.
                        insert.Parameters.AddWithValue("@label", "ClerkAgenda_TemplateRoberts");
                        insert.Parameters.AddWithValue("@authority", "ClerkAgenda_AuthorityRoberts");
                        insert.ExecuteNonQuery();
                        // LastInsertedId is a long, so it is cast to the int key used by the item
                        // inserts below.
                        templateId = (int)insert.LastInsertedId;
                    }
                }
                // Lines are added only when the template has none. A template that already has
                // even one line is never topped up from the seed list.
                if (templateId > 0 && TemplateItemCount(templateId) == 0)
                {
                    foreach (ClerkAgendaRules.TemplateSeed seed in ClerkAgendaRules.RobertsTemplate())
                    {
                        using (MySqlCommand insert = new MySqlCommand(
                            @"
                            INSERT INTO clerk_agenda_template_items
                                (template_id, section_code, sort_order, label_key, item_type, standing_source, always_show, is_active)
                            VALUES
                                (@template, @section, @sort, @label, @type, @standing, @always, 1);", MelronorConnection))
                        {
                            insert.Parameters.AddWithValue("@template", templateId);
                            insert.Parameters.AddWithValue("@section", seed.Section);
                            insert.Parameters.AddWithValue("@sort", seed.Sort);
                            insert.Parameters.AddWithValue("@label", seed.LabelKey);
                            insert.Parameters.AddWithValue("@type", seed.ItemType);
                            insert.Parameters.AddWithValue("@standing", seed.Standing);
                            // The bool becomes 1 or 0 to fit the TINYINT(1) column.
                            insert.Parameters.AddWithValue("@always", seed.AlwaysShow ? 1 : 0);
                            insert.ExecuteNonQuery();
                        }
                    }
                }
                SeedPrepSteps();
                // INSERT ... SELECT with NOT EXISTS writes row 1 only when it is absent, with vote
                // method 0 and notice 7 days. motion_reader is left at its column default of 0.
                Execute(@"
                    INSERT INTO clerk_agenda_settings (settings_id, default_vote_method, notice_days)
                    SELECT 1, 0, 7
                    WHERE NOT EXISTS (SELECT 1 FROM clerk_agenda_settings WHERE settings_id = 1);");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The standard agenda was not seeded. Existing meetings stay.", ex);
            }
        }

        /// <summary>
        /// Copies a template into a meeting's agenda only while that agenda has no lines, so lines
        /// already there are kept. AddSuggestions runs on every call. A missing meeting or any
        /// failure leaves the agenda unchanged and returns nothing.
        /// </summary>
        public void EnsureMeetingAgenda(int meetingId)
        {
            string ignored;
            // The out reason from the permission check is discarded. Callers only see that nothing
            // happened.
            if (meetingId <= 0 || !ViewerMayRead(out ignored) || !EnsureSchema() || !Open()) return;
            try
            {
                MeetingSnap meeting = ReadMeetingSnap(meetingId);
                if (meeting == null) return;
                // The template comes from TemplateForKind, using the meeting's kind type id from
                // the snapshot.
                if (AgendaCount(meetingId) == 0) CopyTemplate(meetingId, TemplateForKind(meeting.KindTypeId));
                AddSuggestions(meetingId, meeting);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The meeting agenda could not be filled.", ex);
            }
        }

        /// <summary>
        /// Returns an empty list when a guard fails. On a read error it keeps the rows read so far.
        /// Sorting comes after the catch, so even a partial list is ordered.
        /// </summary>
        public List<ClerkAgendaItemRow> ListMeetingAgenda(int meetingId)
        {
            List<ClerkAgendaItemRow> rows = new List<ClerkAgendaItemRow>();
            string ignored;
            if (meetingId <= 0 || !ViewerMayRead(out ignored) || !EnsureSchema() || !Open()) return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(ClerkAgendaSql.AgendaItems(), MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@meeting", meetingId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) rows.Add(ReadAgendaItem(reader));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The meeting agenda could not be read.", ex);
            }
            // Passes each row's sort value and item id to CompareMeetingLines, which decides the
            // order.
            rows.Sort(delegate(ClerkAgendaItemRow left, ClerkAgendaItemRow right)
            {
                return ClerkAgendaRules.CompareMeetingLines(left.Sort, left.ItemId, right.Sort, right.ItemId);
            });
            return rows;
        }

        /// <summary>
        /// Lists templates with seeded ones first. Every row read is added, and an inactive row is
        /// taken off again at once, so only active templates are returned.
        /// </summary>
        public List<ClerkAgendaTemplateRow> ListAgendaTemplates()
        {
            List<ClerkAgendaTemplateRow> rows = new List<ClerkAgendaTemplateRow>();
            string ignored;
            if (!ViewerMayRead(out ignored) || !EnsureSchema() || !Open()) return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(ClerkAgendaSql.Templates(), MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new ClerkAgendaTemplateRow
                        {
                            TemplateId = reader.GetInt32("template_id"),
                            LabelKey = ReadText(reader, "label_key"),
                            CustomLabel = ReadText(reader, "custom_label"),
                            IsSeeded = Code(reader, "is_seeded") == 1
                        });
                        // RemoveAt on the last index drops exactly the row added just above, the
                        // one whose is_active is not 1.
                        if (Code(reader, "is_active") != 1) rows.RemoveAt(rows.Count - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Agenda templates could not be read.", ex);
            }
            // Comparing right to left on the bool puts true first. For example, custom id 2 and
            // seeded id 5 come out as 5 then 2. Two custom templates with ids 7 and 3 come out as
            // 3 then 7.
            rows.Sort(delegate(ClerkAgendaTemplateRow left, ClerkAgendaTemplateRow right)
            {
                int seeded = right.IsSeeded.CompareTo(left.IsSeeded);
                return seeded == 0 ? left.TemplateId.CompareTo(right.TemplateId) : seeded;
            });
            return rows;
        }

        /// <summary>
        /// Reads one template's active lines the same way ListAgendaTemplates reads templates.
        /// Inactive rows are dropped, and a guard failure or read error gives an empty or partial
        /// list.
        /// </summary>
        public List<ClerkTemplateItemRow> ListTemplateItems(int templateId)
        {
            List<ClerkTemplateItemRow> rows = new List<ClerkTemplateItemRow>();
            string ignored;
            if (templateId <= 0 || !ViewerMayRead(out ignored) || !EnsureSchema() || !Open()) return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(ClerkAgendaSql.TemplateItems(), MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@template", templateId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(new ClerkTemplateItemRow
                            {
                                ItemId = reader.GetInt32("template_item_id"),
                                TemplateId = reader.GetInt32("template_id"),
                                Section = Code(reader, "section_code"),
                                Sort = Code(reader, "sort_order"),
                                LabelKey = ReadText(reader, "label_key"),
                                CustomLabel = ReadText(reader, "custom_label"),
                                ItemType = Code(reader, "item_type"),
                                Standing = Code(reader, "standing_source"),
                                AlwaysShow = Code(reader, "always_show") == 1
                            });
                            if (Code(reader, "is_active") != 1) rows.RemoveAt(rows.Count - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Agenda template lines could not be read.", ex);
            }
            // Lines are ordered by sort_order alone, with ties broken by item id. section_code
            // plays no part in the order.
            rows.Sort(delegate(ClerkTemplateItemRow left, ClerkTemplateItemRow right)
            {
                int section = left.Sort.CompareTo(right.Sort);
                return section == 0 ? left.ItemId.CompareTo(right.ItemId) : section;
            });
            return rows;
        }

        /// <summary>
        /// Updates only section, standing source, always_show and custom label. Sort order and item
        /// type are left unchanged. Returns true when the update reports at least one row.
        /// </summary>
        public bool SaveTemplateItem(ClerkTemplateItemRow item)
        {
            string ignored;
            if (item.ItemId <= 0 || !FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return false;
            // Sections 5 and 8 always store always_show as 1. For example, AlwaysShow false with
            // Section 8 is saved as 1, and the same holds for Section 5. RemoveTemplateItem also
            // refuses those two sections.
            bool always = item.AlwaysShow || item.Section == 5 || item.Section == 8;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    @"
                    UPDATE clerk_agenda_template_items
                    SET section_code = @section, standing_source = @standing, always_show = @always, custom_label = @label
                    WHERE template_item_id = @item;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@section", item.Section);
                    cmd.Parameters.AddWithValue("@standing", item.Standing);
                    cmd.Parameters.AddWithValue("@always", always ? 1 : 0);
                    // An empty custom label is stored as NULL, not as an empty string.
                    cmd.Parameters.AddWithValue("@label", item.CustomLabel.Length == 0 ? (object)DBNull.Value : item.CustomLabel);
                    cmd.Parameters.AddWithValue("@item", item.ItemId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An agenda template line was not saved.", ex);
                return false;
            }
        }

        /// <summary>
        /// Takes the active lines in display order as item-id and sort pairs, then hands them to
        /// SwapSort with the table and key column names. ListTemplateItems applies the read guards
        /// and gives an empty list when they fail.
        /// </summary>
        public bool MoveTemplateItem(int templateId, int itemId, bool up)
        {
            List<ClerkTemplateItemRow> rows = ListTemplateItems(templateId);
            List<ValueTuple<int, int>> pairs = rows.ConvertAll(delegate(ClerkTemplateItemRow row)
            {
                return new ValueTuple<int, int>(row.ItemId, row.Sort);
            });
            return SwapSort(pairs, itemId, up, "clerk_agenda_template_items", "template_item_id");
        }

        /// <summary>
        /// Adds a line with section 7 and item type 2. The trimmed title goes into custom_label and
        /// label_key stays NULL. A null or blank title, or a template id of 0 or less, returns
        /// false without writing.
        /// </summary>
        public bool AddCustomTemplateItem(int templateId, string title)
        {
            string trimmed = (title ?? string.Empty).Trim();
            string ignored;
            if (templateId <= 0 || trimmed.Length == 0 || !FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    @"
                    INSERT INTO clerk_agenda_template_items
                        (template_id, section_code, sort_order, custom_label, item_type, standing_source, always_show, is_active)
                    VALUES
                        (@template, @section, @sort, @label, @type, 0, 0, 1);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@template", templateId);
                    cmd.Parameters.AddWithValue("@section", 7);
                    // PrepareTemplateSort runs while the parameters are built, which is before the
                    // insert executes.
                    cmd.Parameters.AddWithValue("@sort", PrepareTemplateSort(templateId, 7));
                    cmd.Parameters.AddWithValue("@label", trimmed);
                    cmd.Parameters.AddWithValue("@type", 2);
                    cmd.ExecuteNonQuery();
                    // The template is renumbered after the insert. If renumbering throws, the new
                    // row stays and the method returns false.
                    RenumberTemplate(templateId);
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An agenda template line was not added.", ex);
                return false;
            }
        }

        /// <summary>
        /// Removal is soft: is_active is set to 0, and the list and copy methods then skip that
        /// line. It returns false for an unknown item and for lines in sections 5 or 8.
        /// </summary>
        public bool RemoveTemplateItem(int itemId)
        {
            string ignored;
            if (itemId <= 0 || !FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return false;
            try
            {
                int section;
                using (MySqlCommand check = new MySqlCommand("SELECT section_code FROM clerk_agenda_template_items WHERE template_item_id = @item;", MelronorConnection))
                {
                    check.Parameters.AddWithValue("@item", itemId);
                    using (MySqlDataReader reader = check.ExecuteReader())
                    {
                        // Returning inside the using blocks still disposes both the reader and the
                        // command.
                        if (!reader.Read()) return false;
                        section = Code(reader, "section_code");
                    }
                }
                // Section 5 and 8 lines cannot be removed. This matches SaveTemplateItem, which
                // always marks them always_show.
                if (section == 5 || section == 8) return false;
                using (MySqlCommand cmd = new MySqlCommand("UPDATE clerk_agenda_template_items SET is_active = 0 WHERE template_item_id = @item;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@item", itemId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An agenda template line was not removed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Creates an unseeded, active template named by the trimmed name, with the custom
        /// authority key. It then copies the source's active lines with their section, sort, keys,
        /// type, standing and always_show values. Returns the new id, or 0 on a guard failure or
        /// error.
        /// </summary>
        public int CopyAgendaTemplate(int templateId, string name)
        {
            string trimmed = (name ?? string.Empty).Trim();
            string ignored;
            if (templateId <= 0 || trimmed.Length == 0 || !FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return 0;
            try
            {
                int newTemplate;
                using (MySqlCommand insert = new MySqlCommand(
                    @"
                    INSERT INTO clerk_agenda_templates (custom_label, parliamentary_authority, is_seeded, is_active)
                    VALUES (@label, @authority, 0, 1);", MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@label", trimmed);
                    insert.Parameters.AddWithValue("@authority", "ClerkAgenda_AuthorityCustom");
                    insert.ExecuteNonQuery();
                    newTemplate = (int)insert.LastInsertedId;
                }
                // ListTemplateItems makes its own checks and swallows its own errors. A failed
                // read there gives a new template with no lines, but its id is still returned.
                foreach (ClerkTemplateItemRow source in ListTemplateItems(templateId))
                {
                    using (MySqlCommand copy = new MySqlCommand(
                        @"
                        INSERT INTO clerk_agenda_template_items
                            (template_id, section_code, sort_order, label_key, custom_label, item_type, standing_source, always_show, is_active)
                        VALUES
                            (@template, @section, @sort, @key, @label, @type, @standing, @always, 1);", MelronorConnection))
                    {
                        copy.Parameters.AddWithValue("@template", newTemplate);
                        copy.Parameters.AddWithValue("@section", source.Section);
                        copy.Parameters.AddWithValue("@sort", source.Sort);
                        // Empty keys and labels become NULL, as they are for seeded and custom
                        // lines.
                        copy.Parameters.AddWithValue("@key", source.LabelKey.Length == 0 ? (object)DBNull.Value : source.LabelKey);
                        copy.Parameters.AddWithValue("@label", source.CustomLabel.Length == 0 ? (object)DBNull.Value : source.CustomLabel);
                        copy.Parameters.AddWithValue("@type", source.ItemType);
                        copy.Parameters.AddWithValue("@standing", source.Standing);
                        copy.Parameters.AddWithValue("@always", source.AlwaysShow ? 1 : 0);
                        copy.ExecuteNonQuery();
                    }
                }
                return newTemplate;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The agenda template was not copied.", ex);
                return 0;
            }
        }

        /// <summary>
        /// Upserts the kind's template choice. When the insert conflicts on a key, only template_id
        /// is replaced. Both ids must be positive.
        /// </summary>
        public bool SetKindTemplate(int typeId, int templateId)
        {
            string ignored;
            if (typeId <= 0 || templateId <= 0 || !FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    @"
                    INSERT INTO clerk_meeting_kind_settings (type_id, template_id)
                    VALUES (@type, @template)
                    ON DUPLICATE KEY UPDATE template_id = @template;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@type", typeId);
                    cmd.Parameters.AddWithValue("@template", templateId);
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The meeting kind template was not saved.", ex);
                return false;
            }
        }

        /// <summary>
        /// Only the id, the schema and the connection are checked before the query. It returns 0
        /// when no row exists, when the column is NULL, when the id is not positive, or when an
        /// error occurs.
        /// </summary>
        public int ReadKindTemplate(int typeId)
        {
            if (typeId <= 0 || !EnsureSchema() || !Open()) return 0;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT template_id FROM clerk_meeting_kind_settings WHERE type_id = @type;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@type", typeId);
                    object scalar = cmd.ExecuteScalar();
                    if (scalar == null || scalar == DBNull.Value) return 0;
                    return Convert.ToInt32(scalar);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The meeting kind template could not be read.", ex);
                return 0;
            }
        }

        /// <summary>
        /// Starts from a notice of 7 days, vote method 0, reader 0 and all six steps on. Settings
        /// row 1 then overrides these values, and step rows override the step flags. An error
        /// returns a new default ClerkPrepConfig, not the values read so far.
        /// </summary>
        public ClerkPrepConfig ReadPrepConfig()
        {
            ClerkPrepConfig config = new ClerkPrepConfig();
            if (!EnsureSchema() || !Open()) return config;
            try
            {
                int noticeDays = 7;
                int voteMethod = 0;
                int readerCode = 0;
                using (MySqlCommand settings = new MySqlCommand(ClerkAgendaSql.AgendaSettings(), MelronorConnection))
                {
                    settings.Parameters.AddWithValue("@id", 1);
                    using (MySqlDataReader reader = settings.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            voteMethod = ClerkAgendaRules.VoteMethodOrDefault(Code(reader, "default_vote_method"));
                            // notice_days is taken as read here and only clamped at 0 when the
                            // result is built.
                            noticeDays = Code(reader, "notice_days");
                            readerCode = ClerkAgendaRules.ReaderOrDefault(Code(reader, "motion_reader"));
                        }
                    }
                }
                bool[] stepActives = new bool[] { true, true, true, true, true, true };
                using (MySqlCommand steps = new MySqlCommand(ClerkAgendaSql.PrepSettings(), MelronorConnection))
                using (MySqlDataReader reader = steps.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int step = reader.GetInt32("step_id");
                        // Step ids outside 0 to 5 are ignored. A missing step row leaves that step
                        // on.
                        if (step >= 0 && step < 6) stepActives[step] = Code(reader, "is_active") == 1;
                        // Step 4's own notice_days wins when not NULL. For example, settings 7 and
                        // step 4 at 10 gives 10. Step 4 NULL keeps 7, and a stored -3 ends up as
                        // 0.
                        if (step == 4)
                        {
                            int? storedDays = ReadInt(reader, "notice_days");
                            if (storedDays.HasValue) noticeDays = storedDays.Value;
                        }
                    }
                }
                return new ClerkPrepConfig
                {
                    NoticeDays = noticeDays < 0 ? 0 : noticeDays,
                    DefaultVoteMethod = voteMethod,
                    MotionReader = readerCode,
                    Minutes = stepActives[0],
                    Agenda = stepActives[1],
                    Reports = stepActives[2],
                    SignIn = stepActives[3],
                    Notice = stepActives[4],
                    Quorum = stepActives[5]
                };
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Prep settings could not be read.", ex);
                return config;
            }
        }

        /// <summary>
        /// Clamps negative notice days to 0 and passes vote method and reader through the rules'
        /// default helpers. It then writes the settings row and upserts six step rows. The writes
        /// are separate commands, so an error partway through keeps the earlier writes and returns
        /// false.
        /// </summary>
        public bool SavePrepConfig(ClerkPrepConfig config)
        {
            string ignored;
            if (!FilerMayWrite(out ignored) || !EnsureSchema() || !Open()) return false;
            try
            {
                int noticeDays = config.NoticeDays < 0 ? 0 : config.NoticeDays;
                int voteMethod = ClerkAgendaRules.VoteMethodOrDefault(config.DefaultVoteMethod);
                int readerCode = ClerkAgendaRules.ReaderOrDefault(config.MotionReader);
                using (MySqlCommand settings = new MySqlCommand(ClerkAgendaSql.SaveAgendaSettings(), MelronorConnection))
                {
                    settings.Parameters.AddWithValue("@method", voteMethod);
                    settings.Parameters.AddWithValue("@days", noticeDays);
                    settings.Parameters.AddWithValue("@reader", readerCode);
                    settings.ExecuteNonQuery();
                }
                // The array order fixes the step ids: 0 minutes, 1 agenda, 2 reports, 3 sign-in, 4
                // notice, 5 quorum. ReadPrepConfig maps them back in the same order.
                bool[] stepActives = new bool[] { config.Minutes, config.Agenda, config.Reports, config.SignIn, config.Notice, config.Quorum };
                for (int stepId = 0; stepId < stepActives.Length; stepId++)
                {
                    using (MySqlCommand step = new MySqlCommand(
                        @"
                        INSERT INTO clerk_prep_step_settings (step_id, is_active, sort_order, notice_days)
                        VALUES (@step, @active, @sort, @days)
                        ON DUPLICATE KEY UPDATE is_active = @active, sort_order = @sort, notice_days = @days;", MelronorConnection))
                    {
                        step.Parameters.AddWithValue("@step", stepId);
                        step.Parameters.AddWithValue("@active", stepActives[stepId] ? 1 : 0);
                        step.Parameters.AddWithValue("@sort", stepId);
                        // Only step 4 stores the notice days, the same value written to the
                        // settings row, so ReadPrepConfig reads matching numbers. All other steps
                        // store NULL.
                        step.Parameters.AddWithValue("@days", stepId == 4 ? (object)noticeDays : DBNull.Value);
                        step.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Prep settings were not saved.", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns motions ordered by agenda item id, then sort, then motion id. For example, (item
        /// 3, sort 1, id 9), (item 2, sort 5, id 4) and (item 3, sort 1, id 7) come out as ids 4,
        /// 7, 9. Guard failures give an empty list and read errors a partial one.
        /// </summary>
        public List<ClerkMotionRow> ListMeetingMotions(int meetingId)
        {
            List<ClerkMotionRow> rows = new List<ClerkMotionRow>();
            string ignored;
            if (meetingId <= 0 || !ViewerMayRead(out ignored) || !EnsureSchema() || !Open()) return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(ClerkAgendaSql.MotionsForMeeting(), MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@meeting", meetingId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) rows.Add(ReadMotion(reader));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Motions could not be read.", ex);
            }
            rows.Sort(delegate(ClerkMotionRow left, ClerkMotionRow right)
            {
                int item = left.AgendaItemId.CompareTo(right.AgendaItemId);
                if (item != 0) return item;
                int sort = left.Sort.CompareTo(right.Sort);
                return sort == 0 ? left.MotionId.CompareTo(right.MotionId) : sort;
            });
            return rows;
        }
    }
}
