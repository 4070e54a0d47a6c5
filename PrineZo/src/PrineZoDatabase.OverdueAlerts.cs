/*
 * Reads and writes the overdue-alert tables: per-person alert choices, Approval Queue snoozes, the
 * per-level alert log, the once-a-day summary log and an in-app inbox. It also builds the list of
 * overdue work items and the recipients for each escalation level. Most public methods open their
 * own connection, run one or more commands and disconnect in a finally block, so each call stands
 * alone. Private helpers such as HideSnoozed, ReadSnoozeKeys, SeedOverdueAlertDefaults and
 * ReadVisitorFollowUps use the connection that is already open and must only run between a connect
 * and a disconnect. Sending is guarded by a claim, then mark-sent or release cycle, with claims
 * older than fifteen minutes open to takeover.
 */
using System.Data.Common;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Provides centralized access to the PrineZo MySQL database connection and common query operations.
    /// </summary>
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns the stored channel and cadence for one person, or the defaults when the id is
        /// not positive, the connection fails, no row exists or the query throws.
        /// </summary>
        public OverdueAlertPreference ReadOverdueAlertPreference(int personId)
        {
            // A non-positive id returns before any connection is attempted, so there is nothing to
            // disconnect.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return OverdueAlertPreference.CreateDefault();
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT channel, cadence FROM person_overdue_prefs WHERE person_id=@id", MelronorConnection!);
                command.Parameters.AddWithValue("@id", personId);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                // No row means the person never saved a choice, and the defaults are returned
                // rather than null.
                if (!reader.Read())
                {
                    return OverdueAlertPreference.CreateDefault();
                }

                // Both stored values pass through OverdueAlertRules normalization, so callers see
                // the same forms that SaveOverdueAlertPreference writes.
                return new OverdueAlertPreference
                {
                    Channel = OverdueAlertRules.NormalizeChannel(ReadString(reader, "channel")),
                    Cadence = OverdueAlertRules.NormalizeCadence(ReadString(reader, "cadence"))
                };
            }
            catch (Exception ex)
            {
                // Any read failure falls back to the defaults, so a caller cannot tell a failure
                // apart from a person with no saved choice.
                SimpleFileLogger.LogError("An overdue alert choice could not be read.", ex);
                return OverdueAlertPreference.CreateDefault();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Upserts one person's alert choice and returns true only when the command ran without
        /// throwing.
        /// </summary>
        public bool SaveOverdueAlertPreference(int personId, OverdueAlertPreference preference)
        {
            if (personId <= 0)
            {
                return false;
            }

            // EnsureOverdueAlertSchema runs before this method opens its own connection.
            EnsureOverdueAlertSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // A null preference is saved as the defaults rather than rejected.
                OverdueAlertPreference prefs = preference ?? OverdueAlertPreference.CreateDefault();
                using MySqlConnector.MySqlCommand command = new(
                    "INSERT INTO person_overdue_prefs (person_id, channel, cadence) VALUES (@id, @channel, @cadence) "
                    + "ON DUPLICATE KEY UPDATE channel=@channel, cadence=@cadence", MelronorConnection!);
                command.Parameters.AddWithValue("@id", personId);
                command.Parameters.AddWithValue("@channel", OverdueAlertRules.NormalizeChannel(prefs.Channel));
                command.Parameters.AddWithValue("@cadence", OverdueAlertRules.NormalizeCadence(prefs.Cadence));
                command.ExecuteNonQuery();
                // Success here means no exception was thrown; the affected-row count is not
                // checked.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An overdue alert choice could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Batch form of ReadOverdueAlertPreference: returns a map from person id to choice that
        /// holds only the people who have a stored row. Callers must fall back to defaults for
        /// missing ids.
        /// </summary>
        public Dictionary<int, OverdueAlertPreference> ReadOverdueAlertPreferences(IEnumerable<int> personIds)
        {
            Dictionary<int, OverdueAlertPreference> result = new();
            // Null input becomes an empty list. Non-positive and repeated ids are dropped, so for
            // example [5, 0, 5, 12] becomes [5, 12].
            List<int> ids = (personIds ?? Array.Empty<int>()).Where(id => id > 0).Distinct().ToList();
            // An empty id list skips the query entirely, since an IN clause with no values would
            // not be valid SQL.
            if (ids.Count == 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                // Only positive ints reach this point, formatted with the invariant culture, so
                // the list is digits and commas; [5, 12] gives "5,12".
                string inList = string.Join(",", ids.Select(id => id.ToString(CultureInfo.InvariantCulture)));
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT person_id, channel, cadence FROM person_overdue_prefs WHERE person_id IN (" + inList + ")", MelronorConnection!);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Indexer assignment, not Add, so a repeated person_id in the results replaces
                    // the earlier entry instead of throwing.
                    result[ReadInt(reader, "person_id")] = new OverdueAlertPreference
                    {
                        Channel = OverdueAlertRules.NormalizeChannel(ReadString(reader, "channel")),
                        Cadence = OverdueAlertRules.NormalizeCadence(ReadString(reader, "cadence"))
                    };
                }
            }
            catch (Exception ex)
            {
                // On failure the rows read so far stay in the result, so a partial map can be
                // returned.
                SimpleFileLogger.LogError("Overdue alert choices could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Gathers overdue items from every queue reader on one connection, drops snoozed ones,
        /// then drops items whose record person is not active.
        /// </summary>
        public List<OverdueWorkItem> ListOverdueWorkItems(DateTime now)
        {
            List<OverdueWorkItem> list = new();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return list;
            }

            // Readers append to the same list in this order. HideSnoozed must come last so it
            // filters the items of every queue.
            try
            {
                // Only the visitor and follow-up task readers receive now, because their queries
                // compare against a time.
                ReadVisitorFollowUps(list, now);
                ReadApprovalQueue(list);
                ReadPendingPrayers(list);
                ReadBenevolence(list);
                ReadBenevolenceExpenses(list);
                ReadFacilityRequests(list);
                ReadAssignedVisitations(list);
                ReadUnansweredAvailability(list);
                ReadFollowUpTasks(list, now);
                HideSnoozed(list, now);
            }
            catch (Exception ex)
            {
                // If a reader throws out of this block, the readers after it and HideSnoozed do
                // not run, and the items gathered so far are still returned.
                SimpleFileLogger.LogError("Overdue items could not be listed.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // The deceased filter runs after disconnecting, because PeopleDatabase makes its own
            // query outside this connection.
            HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            // PersonStatus.IsActive decides for each item from its RecordPersonId and the deceased
            // set; items that fail the test are removed in place.
            list.RemoveAll(item => !PersonStatus.IsActive(item.RecordPersonId, deceased));
            return list;
        }

        /// <summary>
        /// Returns the keys of all snoozes still in force at now, in ApprovalQueueRoster.Key form,
        /// using its own connection. An empty set can mean either no snoozes or a failed
        /// connection.
        /// </summary>
        public HashSet<string> ReadApprovalSnoozeKeys(DateTime now)
        {
            HashSet<string> keys = new(StringComparer.Ordinal);
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return keys;
            }

            try
            {
                // ReadSnoozeKeys catches and logs its own query errors, so this outer catch
                // handles only what escapes it.
                ReadSnoozeKeys(keys, now);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Approval Queue snoozes could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return keys;
        }

        /// <summary>
        /// Creates or extends a snooze for one queue item until the given time. A blank key or a
        /// non-positive id returns false without touching the database.
        /// </summary>
        public bool SnoozeQueuedItem(string queueKey, int itemId, DateTime until)
        {
            if (string.IsNullOrWhiteSpace(queueKey) || itemId <= 0)
            {
                return false;
            }

            EnsureOverdueAlertSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "INSERT INTO approval_queue_snooze (queue_key, item_id, snooze_until) VALUES (@q, @i, @until) "
                    + "ON DUPLICATE KEY UPDATE snooze_until = @until", MelronorConnection!);
                command.Parameters.AddWithValue("@q", queueKey);
                command.Parameters.AddWithValue("@i", itemId);
                command.Parameters.AddWithValue("@until", until);
                // The result is true only when MySQL reports at least one affected row.
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An Approval Queue item could not be snoozed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The completed = 0 guard makes a repeat call affect no rows and return false, so true
        /// means this call did the change.
        /// </summary>
        public bool MarkVisitationCompleted(int requestId)
        {
            return MarkQueueFlag("UPDATE visitation_requests SET completed = 1 WHERE request_id = @id AND completed = 0",
                requestId, "A visitation could not be marked done.");
        }

        /// <summary>
        /// Approves a benevolence expense only while it is still Requested. Any other status leaves
        /// the row alone and returns false.
        /// </summary>
        public bool MarkBenevolenceExpenseApproved(int requestId)
        {
            if (requestId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "UPDATE expense_requests SET Status = 'Approved', ReviewedAt = @now "
                    + "WHERE RequestId = @id AND Status = 'Requested'", MelronorConnection!);
                command.Parameters.AddWithValue("@id", requestId);
                // ReviewedAt is stamped in local time, unlike the alert logs, which take a UTC
                // time from the caller.
                command.Parameters.AddWithValue("@now", DateTime.Now);
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A benevolence expense could not be marked done.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The answer IS NULL guard means only an unanswered response is changed; an answered one
        /// returns false.
        /// </summary>
        public bool MarkAvailabilityAnswered(int responseId)
        {
            return MarkQueueFlag("UPDATE team_availability_responses SET answer = 'Done' WHERE response_id = @id AND answer IS NULL",
                responseId, "A team availability request could not be marked done.");
        }

        private bool MarkQueueFlag(string sql, int id, string error)
        {
            // Non-positive ids never reach the database.
            if (id <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(sql, MelronorConnection!);
                command.Parameters.AddWithValue("@id", id);
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(error, ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Hides anything snoozed in the Approval Queue. A read failure shows the items rather than losing them.
        private void HideSnoozed(List<OverdueWorkItem> items, DateTime now)
        {
            // Ordinal comparison matches the set built by ReadSnoozeKeys, so the keys must match
            // exactly, including case.
            HashSet<string> keys = new(StringComparer.Ordinal);
            ReadSnoozeKeys(keys, now);
            // With no active snoozes, or when the snooze read failed, the list is left as it is.
            if (keys.Count == 0)
            {
                return;
            }
            // Each item is looked up by the same composite key ReadSnoozeKeys builds. Null entries
            // are kept because the null check comes first.
            items.RemoveAll(item => item != null && keys.Contains(ApprovalQueueRoster.Key(item.QueueKey, item.ItemId)));
        }

        /// <summary>
        /// Adds to the caller's set the key of every snooze whose end time is still after now, on
        /// the connection already open. A snooze ending exactly at now is treated as expired.
        /// </summary>
        private void ReadSnoozeKeys(HashSet<string> keys, DateTime now)
        {
            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT queue_key, item_id FROM approval_queue_snooze WHERE snooze_until > @now", MelronorConnection!);
                command.Parameters.AddWithValue("@now", now);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    keys.Add(ApprovalQueueRoster.Key(ReadString(reader, "queue_key"), ReadInt(reader, "item_id")));
                }
            }
            catch (Exception ex)
            {
                // Waiting items stay on the list when the snooze table cannot be read, rather than disappearing.
                SimpleFileLogger.LogWarning("Approval Queue snoozes were left unread. Waiting items stay on the list.", ex);
            }
        }

        /// <summary>
        /// Returns the queue, item and level of every alert that reached sent status. Rows that are
        /// only claimed are not included, so an unfinished claim does not count as sent.
        /// </summary>
        public HashSet<OverdueSentKey> ReadOverdueSentKeys()
        {
            HashSet<OverdueSentKey> sent = new();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return sent;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT queue_key, item_id, level_id FROM overdue_alert_log WHERE status='sent'", MelronorConnection!);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    sent.Add(new OverdueSentKey(ReadString(reader, "queue_key"), ReadInt(reader, "item_id"), ReadInt(reader, "level_id")));
                }
            }
            catch (Exception ex)
            {
                // A failed read returns the rows gathered so far, or an empty set.
                SimpleFileLogger.LogError("The overdue alert log could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return sent;
        }

        /// <summary>
        /// Returns the recipient keys whose summary for the given day is marked sent. Only the date
        /// part of localDate is compared, so any time of day selects the same day.
        /// </summary>
        public HashSet<string> ReadOverdueDigestsSent(DateTime localDate)
        {
            HashSet<string> sent = new(StringComparer.Ordinal);
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return sent;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT recipient_key FROM overdue_alert_digest WHERE sent_on=@day AND status='sent'", MelronorConnection!);
                command.Parameters.AddWithValue("@day", localDate.Date);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string key = ReadString(reader, "recipient_key");
                    // Empty keys are skipped so that a blank recipient never counts as already
                    // sent.
                    if (key.Length > 0)
                    {
                        sent.Add(key);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Today's overdue summaries could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return sent;
        }

        /// <summary>
        /// Builds a map from RecipientMapKey(queue, item, level) to the people to alert for each
        /// due step. Steps with no item, no level or a non-positive level id are skipped, as are
        /// steps that resolve to nobody.
        /// </summary>
        public Dictionary<string, IReadOnlyList<OverdueAlertRecipient>> ResolveOverdueRecipientMap(IReadOnlyList<OverdueDueLevel> due, string adminEmail)
        {
            Dictionary<string, IReadOnlyList<OverdueAlertRecipient>> map = new(StringComparer.Ordinal);
            if (due == null || due.Count == 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return map;
            }

            try
            {
                Dictionary<string, List<OverdueAlertRecipient>> roster = new(StringComparer.Ordinal);
                // The pastor list does not depend on the step, so ??= reads it at most once per
                // call and later pastor steps reuse the same list.
                List<OverdueAlertRecipient>? pastors = null;
                foreach (OverdueDueLevel step in due)
                {
                    if (step?.Item == null || step.Level == null || step.Level.LevelId <= 0) continue;
                    // who "person" reads the one configured person. "pastor" reads the pastor
                    // list, with adminEmail passed along. Any other value, including the seeded
                    // "assigned", resolves through the item's assignment using the shared roster
                    // dictionary.
                    List<OverdueAlertRecipient> recipients = step.Level.Who switch
                    {
                        "person" => ReadPersonRecipients(new[] { step.Level.PersonId }),
                        "pastor" => pastors ??= ReadPastorRecipients(adminEmail),
                        _ => AssignedRecipients(step.Item, roster)
                    };
                    // An empty recipient list adds no map entry, so callers find no key rather
                    // than an empty list.
                    if (recipients.Count == 0) continue;
                    map[OverdueAlertRules.RecipientMapKey(step.Item.QueueKey, step.Item.ItemId, step.Level.LevelId)] = recipients;
                }
            }
            catch (Exception ex)
            {
                // A missing language column is logged as a warning rather than an error. Either
                // way, entries added before the failure are still returned.
                if (IsMissingLanguageColumn(ex))
                {
                    SimpleFileLogger.LogWarning("Overdue alert recipients could not be read with their saved language. The church default or English will be used.", ex);
                }
                else
                {
                    SimpleFileLogger.LogError("Overdue alert recipients could not be read.", ex);
                }
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return map;
        }

        /// <summary>
        /// Claims the right to send one level of alert for one item. The insert wins for a new row.
        /// On a duplicate, a row still in claimed status whose claim is older than fifteen minutes
        /// is taken over, and its earlier send fields are cleared.
        /// </summary>
        public bool TryClaimOverdueAlert(string queueKey, int itemId, int levelId, DateTime utcNow)
        {
            return TryClaimRow(
                "INSERT INTO overdue_alert_log (queue_key, item_id, level_id, status, claimed_at) VALUES (@q, @i, @l, 'claimed', @now)",
                "UPDATE overdue_alert_log SET status='claimed', claimed_at=@now, sent_at=NULL, channel=NULL, detail=NULL "
                + "WHERE queue_key=@q AND item_id=@i AND level_id=@l AND status='claimed' AND claimed_at < @stale",
                queueKey, itemId, levelId, utcNow);
        }

        /// <summary>
        /// Marks the alert row as sent with its channel and trimmed detail. The update has no
        /// status filter, so it also applies to a row that was taken over or already sent.
        /// </summary>
        public void MarkOverdueAlertSent(string queueKey, int itemId, int levelId, string channel, string detail, DateTime utcNow)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "UPDATE overdue_alert_log SET status='sent', sent_at=@now, channel=@channel, detail=@detail "
                    + "WHERE queue_key=@q AND item_id=@i AND level_id=@l", MelronorConnection!);
                command.Parameters.AddWithValue("@now", utcNow);
                command.Parameters.AddWithValue("@channel", OverdueAlertRules.NormalizeChannel(channel));
                command.Parameters.AddWithValue("@detail", TrimDetail(detail));
                // A null queue key is sent as an empty string, which matches no valid claim
                // because TryClaimRow rejects blank keys.
                command.Parameters.AddWithValue("@q", queueKey ?? string.Empty);
                command.Parameters.AddWithValue("@i", itemId);
                command.Parameters.AddWithValue("@l", levelId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An overdue alert could not be marked sent.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes the row only while it is still claimed, so releasing after a successful send
        /// leaves the sent record in place and the alert is not repeated.
        /// </summary>
        public void ReleaseOverdueAlert(string queueKey, int itemId, int levelId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "DELETE FROM overdue_alert_log WHERE queue_key=@q AND item_id=@i AND level_id=@l AND status='claimed'", MelronorConnection!);
                command.Parameters.AddWithValue("@q", queueKey ?? string.Empty);
                command.Parameters.AddWithValue("@i", itemId);
                command.Parameters.AddWithValue("@l", levelId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An overdue alert claim could not be released.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Claims the right to send one recipient's summary for one local day, using the same
        /// insert-then-takeover pattern as TryClaimRow, keyed on recipient and date.
        /// </summary>
        public bool TryClaimOverdueDigest(string recipientKey, DateTime localDate, DateTime utcNow)
        {
            if (string.IsNullOrWhiteSpace(recipientKey))
            {
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlConnector.MySqlCommand insert = new(
                    "INSERT INTO overdue_alert_digest (recipient_key, sent_on, status, claimed_at) VALUES (@key, @day, 'claimed', @now)",
                    MelronorConnection!))
                {
                    insert.Parameters.AddWithValue("@key", recipientKey);
                    // Only the date part is stored, so two runs on the same day collide on the
                    // same row.
                    insert.Parameters.AddWithValue("@day", localDate.Date);
                    insert.Parameters.AddWithValue("@now", utcNow);
                    insert.ExecuteNonQuery();
                    // Returning inside the using block still disposes the command, and the finally
                    // below still disconnects.
                    return true;
                }
            }
            catch (MySqlConnector.MySqlException ex) when (ex.Number == 1062)
            {
                try
                {
                    using MySqlConnector.MySqlCommand steal = new(
                        "UPDATE overdue_alert_digest SET status='claimed', claimed_at=@now "
                        + "WHERE recipient_key=@key AND sent_on=@day AND status='claimed' AND claimed_at < @stale",
                        MelronorConnection!);
                    steal.Parameters.AddWithValue("@now", utcNow);
                    steal.Parameters.AddWithValue("@key", recipientKey);
                    steal.Parameters.AddWithValue("@day", localDate.Date);
                    // Example: with utcNow at 10:00 the cutoff is 09:45, so a claim made at 09:40
                    // can be taken over and one made at 09:50 cannot. A sent row never matches
                    // because of the status filter.
                    steal.Parameters.AddWithValue("@stale", utcNow.AddMinutes(-15.0));
                    // Exactly one updated row means this caller now holds the claim; zero means
                    // another run holds a fresh claim or the summary was already sent.
                    return steal.ExecuteNonQuery() == 1;
                }
                catch (Exception ex2)
                {
                    SimpleFileLogger.LogError("Today's overdue summary claim could not be taken over.", ex2);
                    return false;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Today's overdue summary could not be claimed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Sets the summary row for that recipient and day to sent, whatever its current status.
        /// </summary>
        public void MarkOverdueDigestSent(string recipientKey, DateTime localDate)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "UPDATE overdue_alert_digest SET status='sent' WHERE recipient_key=@key AND sent_on=@day", MelronorConnection!);
                command.Parameters.AddWithValue("@key", recipientKey ?? string.Empty);
                command.Parameters.AddWithValue("@day", localDate.Date);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Today's overdue summary could not be marked sent.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes only an unfinished claim, so the summary can be claimed again later that day; a
        /// sent row is kept.
        /// </summary>
        public void ReleaseOverdueDigest(string recipientKey, DateTime localDate)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "DELETE FROM overdue_alert_digest WHERE recipient_key=@key AND sent_on=@day AND status='claimed'", MelronorConnection!);
                command.Parameters.AddWithValue("@key", recipientKey ?? string.Empty);
                command.Parameters.AddWithValue("@day", localDate.Date);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Today's overdue summary claim could not be released.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Stores one in-app alert message for a person. A non-positive id or a blank body returns
        /// false without connecting.
        /// </summary>
        public bool InsertOverdueInbox(int personId, string body)
        {
            if (personId <= 0 || string.IsNullOrWhiteSpace(body))
            {
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "INSERT INTO overdue_alert_inbox (person_id, body, created_at) VALUES (@id, @body, @now)", MelronorConnection!);
                command.Parameters.AddWithValue("@id", personId);
                command.Parameters.AddWithValue("@body", body);
                // created_at is local time, matching read_at written by MarkOverdueInboxRead.
                command.Parameters.AddWithValue("@now", DateTime.Now);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An in-app overdue alert could not be stored.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// True when the person has at least one message with no read_at. Failures and invalid ids
        /// both return false.
        /// </summary>
        public bool HasUnreadOverdueInbox(int personId)
        {
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT COUNT(*) FROM overdue_alert_inbox WHERE person_id=@id AND read_at IS NULL", MelronorConnection!);
                command.Parameters.AddWithValue("@id", personId);
                object? value = command.ExecuteScalar();
                // COUNT(*) comes back as a numeric object; the null check covers a scalar that was
                // not returned.
                return value != null && Convert.ToInt32(value, CultureInfo.InvariantCulture) > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Unread overdue alerts could not be counted.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the bodies of all unread messages for a person, ordered by inbox_id, without
        /// marking them read.
        /// </summary>
        public List<string> ReadUnreadOverdueInbox(int personId)
        {
            List<string> bodies = new();
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return bodies;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT body FROM overdue_alert_inbox WHERE person_id=@id AND read_at IS NULL ORDER BY inbox_id", MelronorConnection!);
                command.Parameters.AddWithValue("@id", personId);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    bodies.Add(ReadString(reader, "body"));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Unread overdue alerts could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return bodies;
        }

        /// <summary>
        /// Stamps every unread message of the person as read in one update, whether or not it was
        /// returned by ReadUnreadOverdueInbox.
        /// </summary>
        public void MarkOverdueInboxRead(int personId)
        {
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "UPDATE overdue_alert_inbox SET read_at=@now WHERE person_id=@id AND read_at IS NULL", MelronorConnection!);
                command.Parameters.AddWithValue("@now", DateTime.Now);
                command.Parameters.AddWithValue("@id", personId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Overdue alerts could not be marked read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Seeds the default escalation: Assigned person after two days, pastor after two more. Idempotent.
        private void SeedOverdueAlertDefaults()
        {
            using MySqlConnector.MySqlCommand existing = new("SELECT COUNT(*) FROM overdue_alert_settings WHERE id = 1", MelronorConnection!);
            // Whether settings row 1 exists is the only check, so once it is present, the levels
            // are not inserted again.
            object? count = existing.ExecuteScalar();
            if (count != null && Convert.ToInt32(count, CultureInfo.InvariantCulture) > 0)
            {
                return;
            }

            // The settings row is written first. A failure after this step leaves row 1 in place,
            // so later calls return early.
            using (MySqlConnector.MySqlCommand settings = new("INSERT INTO overdue_alert_settings (id, enabled) VALUES (1, 1)", MelronorConnection!))
            {
                settings.ExecuteNonQuery();
            }

            using MySqlConnector.MySqlCommand levels = new(
                "INSERT INTO overdue_alert_levels (sort_order, who_kind, days_after_previous) VALUES (1, 'assigned', 2), (2, 'pastor', 2)", MelronorConnection!);
            levels.ExecuteNonQuery();
        }

        private bool TryClaimRow(string insertSql, string stealSql, string queueKey, int itemId, int levelId, DateTime utcNow)
        {
            if (string.IsNullOrWhiteSpace(queueKey) || itemId <= 0 || levelId <= 0)
            {
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlConnector.MySqlCommand insert = new(insertSql, MelronorConnection!))
                {
                    insert.Parameters.AddWithValue("@q", queueKey);
                    insert.Parameters.AddWithValue("@i", itemId);
                    insert.Parameters.AddWithValue("@l", levelId);
                    insert.Parameters.AddWithValue("@now", utcNow);
                    insert.ExecuteNonQuery();
                    // A clean insert means no earlier row existed, so this caller holds the claim.
                    return true;
                }
            }
            catch (MySqlConnector.MySqlException ex) when (ex.Number == 1062)
            {
                try
                {
                    using MySqlConnector.MySqlCommand steal = new(stealSql, MelronorConnection!);
                    steal.Parameters.AddWithValue("@q", queueKey);
                    steal.Parameters.AddWithValue("@i", itemId);
                    steal.Parameters.AddWithValue("@l", levelId);
                    steal.Parameters.AddWithValue("@now", utcNow);
                    // The stale cutoff is fifteen minutes before utcNow, the same window that
                    // TryClaimOverdueDigest uses.
                    steal.Parameters.AddWithValue("@stale", utcNow.AddMinutes(-15.0));
                    // Only an update of exactly one row counts as a successful takeover; zero rows
                    // leaves the claim with its current holder.
                    return steal.ExecuteNonQuery() == 1;
                }
                catch (Exception ex2)
                {
                    SimpleFileLogger.LogError("An overdue alert claim could not be taken over.", ex2);
                    return false;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An overdue alert could not be claimed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Appends open visitor follow-ups that are not snoozed past now to the shared list. It has
        /// its own try/catch, so a failure here loses only these items and the later readers still
        /// run.
        /// </summary>
        private void ReadVisitorFollowUps(List<OverdueWorkItem> items, DateTime now)
        {
            // Joined to people so a follow-up whose person was deleted is not overdue and gets no alert.
            // A 0 person_id is treated as unlinked.
            try
            {
                using MySqlConnector.MySqlCommand command = new(
                    "SELECT f.followup_id, f.created_at, f.snooze_until, f.person_id AS subject_person_id, "
                    + "f.display_name, f.place_line, u.person_id, p.PersonId AS linked_person_id, p.FirstName, p.LastName "
                    + "FROM visitor_followup f LEFT JOIN users u ON u.user_id = f.assigned_user_id "
                    + "LEFT JOIN people p ON p.PersonId = f.person_id "
                    + "WHERE (f.status IS NULL OR f.status <> 'call_done') "
                    + "AND (f.snooze_until IS NULL OR f.snooze_until <= @now) "
                    + "AND (f.person_id IS NULL OR f.person_id = 0 OR p.PersonId IS NOT NULL)", MelronorConnection!);
                // A follow-up whose snooze_until equals now counts as due again.
                command.Parameters.AddWithValue("@now", now);
                using MySqlConnector.MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    int linkedPersonId = ReadInt(reader, "linked_person_id");
                    int subjectPersonId = ReadInt(reader, "subject_person_id");
                    // Repeats the SQL link filter in code: a follow-up that names a person with no
                    // matching people row is skipped.
                    if (subjectPersonId > 0 && linkedPersonId <= 0)
                    {
                        continue;
                    }
                    // ReadDate returns a nullable date, so a missing snooze_until or created_at
                    // arrives as null rather than throwing.
                    DateTime? snoozeUntil = ReadDate(reader, "snooze_until");
                    DateTime? createdAt = ReadDate(reader, "created_at");
                    items.Add(new OverdueWorkItem
                    {
                        QueueKey = "visitor_followup",
                        ItemId = ReadInt(reader, "followup_id"),
                        Title = VisitorFollowUpPlan.DisplayTitle(ReadString(reader, "FirstName"), ReadString(reader, "LastName"),
                            ReadString(reader, "display_name"), ReadString(reader, "place_line")),
                        OverdueSince = snoozeUntil ?? createdAt ?? default,
                        AssignedPersonId = ReadNullableInt(reader, "person_id"),
                        RecordPersonId = subjectPersonId > 0 ? subjectPersonId : 0,
                        PermissionKey = "VisitorFollowUpAct"
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Visitor follow-ups could not be read for overdue alerts.", ex);
            }
        }
    }
}
