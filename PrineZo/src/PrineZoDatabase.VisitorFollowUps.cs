/*
 * Stores and reads visitor follow-up reminders, their history, the visitor welcome step templates
 * and enrollments, and pending website prayer requests in MySQL, as one part of the
 * PrineZoDatabase class. Most public methods follow the same pattern: they open the shared
 * MelronorConnection with ConnectToMySqlDatabase and run parameterized commands on it. They log
 * any exception and disconnect in a finally block, and report failure as 0, -1, false or an empty
 * list. The private helpers run inside a connection a caller has already opened and map command
 * parameters and reader rows. Marking a follow-up done and opening one from a canvass stop both
 * write a history row, and removing a follow-up deletes its history first.
 */
using System;

namespace PrineZo
{
public partial class PrineZoDatabase
{
    /// <summary>
    /// Counts reminders that are due at now. A row counts when it is not done, its snooze has run
    /// out, and its person is still in the people table or it has no person. For example, a row
    /// snoozed until tomorrow is skipped, while a row whose snooze_until equals now counts, because
    /// the test is &lt;=.
    /// </summary>
    public int CountDueVisitorFollowUps(System.DateTime now)
    {
        // The schema check runs before connecting, so the columns named in the query exist by the
        // time it runs.
        EnsureVisitorWelcomeSchema();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return 0;
        }
        var personIds = new System.Collections.Generic.List<int>();
        try
        {
            using (var command = new MySqlConnector.MySqlCommand("SELECT person_id FROM visitor_followup WHERE (status IS NULL OR status <> 'call_done') AND (snooze_until IS NULL OR snooze_until <= @now) AND (person_id IS NULL OR person_id = 0 OR EXISTS (SELECT 1 FROM people person_still_here WHERE person_still_here.PersonId = visitor_followup.person_id))", PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@now", now);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL person_id is read as 0, so rows with no linked person still reach the
                    // status filter below.
                    personIds.Add(reader.IsDBNull(0) ? 0 : reader.GetInt32(0));
                }
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("Visitor follow-up reminders could not be counted.", ex);
            return 0;
        }
        finally
        {
            // The connection is closed before the people-status filtering, so the id list is fully
            // read by then.
            DisconnectFromMySqlDatabase();
        }
        // Each collected id, including 0, is passed to PersonStatus.IsActive together with the
        // deceased list, and only the ids it accepts are counted.
        var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
        int activeCount = 0;
        foreach (int item in personIds)
        {
            if (PersonStatus.IsActive(item, deceased))
            {
                activeCount++;
            }
        }
        return activeCount;
    }
    /// <summary>
    /// Marks a follow-up as called and returns true only when the row exists afterwards and its
    /// history row was written. Any snooze is cleared so the row no longer shows as snoozed.
    /// </summary>
    public bool MarkVisitorFollowUpDone(int followUpId, string byName, string note, System.DateTime now, string channel)
    {
        if (followUpId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }
        try
        {
            // A blank channel is stored as "follow-up", and any other value is trimmed. The same
            // value goes into both the follow-up row and its history row.
            string channelName = (string.IsNullOrWhiteSpace(channel) ? "follow-up" : channel.Trim());
            using var command = new MySqlConnector.MySqlCommand("UPDATE visitor_followup SET status='call_done', call_done_at=@now, call_done_by=@by, call_note=@note, snooze_until=NULL, snooze_kind=NULL, done_channel=@channel WHERE followup_id=@id", PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@now", now);
            command.Parameters.AddWithValue("@by", byName ?? string.Empty);
            command.Parameters.AddWithValue("@note", note ?? string.Empty);
            command.Parameters.AddWithValue("@channel", channelName);
            command.Parameters.AddWithValue("@id", followUpId);
            // The number of updated rows is not used. Success is decided by the existence check
            // below, so an id with no row returns false and writes no history.
            command.ExecuteNonQuery();
            if (!this.FollowUpRowExists(followUpId))
            {
                return false;
            }
            // The person id is read back from the row, so the history entry carries the
            // follow-up's own person, or 0 when person_id is NULL.
            int personId = this.FollowUpPersonId(followUpId);
            // This runs on the same open connection. If the insert throws, the catch logs it and
            // returns false, even though the status update has already been written.
            this.InsertFollowUpHistory(followUpId, personId, channelName, "done", note, byName, now);
            return true;
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A visitor follow-up could not be marked done.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Shorthand for marking a follow-up done with the default "follow-up" channel.
    /// </summary>
    public bool MarkVisitorFollowUpCall(int followUpId, string byName, string note, System.DateTime now)
    {
        return MarkVisitorFollowUpDone(followUpId, byName, note, now, "follow-up");
    }
    /// <summary>
    /// Snoozes a follow-up until the given time. It returns true only when a row that was not
    /// already done was updated.
    /// </summary>
    public bool SnoozeVisitorFollowUp(int followUpId, System.DateTime until, string kind)
    {
        if (followUpId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }
        try
        {
            // VisitorFollowUpPlan.Highlight derives the stored snooze kind from the requested kind
            // and date. An empty result is replaced with "date", so snooze_kind is never stored
            // empty.
            string snoozeKind = VisitorFollowUpPlan.Highlight(kind, until);
            if (snoozeKind.Length == 0)
            {
                snoozeKind = "date";
            }
            // The status condition keeps a finished call from being reopened by a snooze.
            using var command = new MySqlConnector.MySqlCommand("UPDATE visitor_followup SET status='snoozed', snooze_until=@until, snooze_kind=@kind WHERE followup_id=@id AND status <> 'call_done'", PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@until", until);
            command.Parameters.AddWithValue("@kind", snoozeKind);
            command.Parameters.AddWithValue("@id", followUpId);
            return command.ExecuteNonQuery() > 0;
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A visitor follow-up reminder could not be snoozed.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Sets or clears the user assigned to a follow-up and returns whether the row exists.
    /// </summary>
    public bool AssignVisitorFollowUp(int followUpId, int? userId, string name)
    {
        if (followUpId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }
        try
        {
            using var command = new MySqlConnector.MySqlCommand("UPDATE visitor_followup SET assigned_user_id=@user, assigned_name=@name WHERE followup_id=@id", PrineZoDatabase.MelronorConnection);
            object obj;
            // A missing or non-positive user id, such as 0, is stored as NULL, which clears the
            // assignment. The name is still written.
            if (userId.HasValue && userId.Value > 0)
            {
                obj = userId.Value;
            }
            else
            {
                obj = System.DBNull.Value;
            }
            command.Parameters.AddWithValue("@user", obj);
            command.Parameters.AddWithValue("@name", name ?? string.Empty);
            command.Parameters.AddWithValue("@id", followUpId);
            command.ExecuteNonQuery();
            // Existence, not the update count, decides the result, so re-assigning the same user
            // still returns true.
            return this.FollowUpRowExists(followUpId);
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A visitor follow-up row could not be assigned.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Deletes a follow-up and its history and returns true only when the follow-up row itself was
    /// deleted.
    /// </summary>
    public bool RemoveVisitorFollowUp(int followUpId)
    {
        if (followUpId > 0 && ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            try
            {
                // History rows are deleted first so no history stays behind for a follow-up id
                // that no longer exists. The two deletes are separate statements, so if the second
                // one throws, the history is already gone.
                using (var command = new MySqlConnector.MySqlCommand("DELETE FROM visitor_followup_history WHERE followup_id=@id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", followUpId);
                    command.ExecuteNonQuery();
                }
                using var command2 = new MySqlConnector.MySqlCommand("DELETE FROM visitor_followup WHERE followup_id=@id", MelronorConnection);
                command2.Parameters.AddWithValue("@id", followUpId);
                return command2.ExecuteNonQuery() > 0;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("A visitor follow-up reminder could not be removed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
        return false;
    }
    /// <summary>
    /// Records one attempt or event against a follow-up using the caller's person id, channel and
    /// kind. Blank channel and kind fall back to "follow-up" and "attempt" inside
    /// InsertFollowUpHistory.
    /// </summary>
    public bool AddVisitorFollowUpHistory(int followUpId, int personId, string channel, string kind, string note, string actor, System.DateTime now)
    {
        if (followUpId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }
        try
        {
            // The helper needs the connection opened just above, because it never connects on its
            // own.
            InsertFollowUpHistory(followUpId, personId, channel, kind, note, actor, now);
            return true;
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A visitor follow-up attempt could not be recorded.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Returns a follow-up's history, newest first. A non-positive id returns an empty list without
    /// touching the database.
    /// </summary>
    public System.Collections.Generic.List<VisitorFollowUpHistoryRow> ListVisitorFollowUpHistory(int followUpId)
    {
        var list = new System.Collections.Generic.List<VisitorFollowUpHistoryRow>();
        if (followUpId <= 0)
        {
            return list;
        }
        EnsureVisitorWelcomeSchema();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return list;
        }
        try
        {
            using (var command = new MySqlConnector.MySqlCommand("SELECT channel, kind, note, actor, happened_at, followup_id FROM visitor_followup_history WHERE followup_id=@id ORDER BY happened_at DESC", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", followUpId);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // ReadText returns an empty string for a missing column, and a NULL
                    // happened_at becomes DateTime.MinValue, so each row maps without throwing on
                    // those gaps.
                    list.Add(new VisitorFollowUpHistoryRow
                    {
                        Channel = PrineZoDatabase.ReadText(reader, "channel"),
                        Kind = PrineZoDatabase.ReadText(reader, "kind"),
                        Note = PrineZoDatabase.ReadText(reader, "note"),
                        Actor = PrineZoDatabase.ReadText(reader, "actor"),
                        HappenedAt = PrineZoDatabase.ReadDate(reader, "happened_at") ?? System.DateTime.MinValue,
                        FollowUpId = PrineZoDatabase.ReadInt(reader, "followup_id")
                    });
                }
            }
        }
        catch (System.Exception ex)
        {
            // After an error the list is still returned and holds any rows read before the
            // failure.
            SimpleFileLogger.LogError("Visitor follow-up history could not be read.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
        return list;
    }
    /// <summary>
    /// Assumes the caller has already opened MelronorConnection; these private helpers never connect
    /// or disconnect.
    /// </summary>
    private bool FollowUpRowExists(int followUpId)
    {
        // COUNT(*) always returns one value. The null fallback only guards the conversion.
        using var command = new MySqlConnector.MySqlCommand("SELECT COUNT(*) FROM visitor_followup WHERE followup_id=@id", PrineZoDatabase.MelronorConnection);
        command.Parameters.AddWithValue("@id", followUpId);
        return System.Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
    }
    /// <summary>
    /// Returns 0 both when the follow-up row is missing and when its person_id is NULL, so callers
    /// cannot tell these cases apart.
    /// </summary>
    private int FollowUpPersonId(int followUpId)
    {
        using var command = new MySqlConnector.MySqlCommand("SELECT person_id FROM visitor_followup WHERE followup_id=@id", PrineZoDatabase.MelronorConnection);
        command.Parameters.AddWithValue("@id", followUpId);
        object value = command.ExecuteScalar();
        return (value == null || value == System.DBNull.Value) ? 0 : System.Convert.ToInt32(value);
    }
    /// <summary>
    /// Normalizes inputs before inserting. A blank channel becomes "follow-up", a blank kind
    /// becomes "attempt", and null note or actor become empty strings. For example, a channel of "
    /// sms " is stored as "sms".
    /// </summary>
    private void InsertFollowUpHistory(int followUpId, int personId, string channel, string kind, string note, string actor, System.DateTime now)
    {
        using var command = new MySqlConnector.MySqlCommand("INSERT INTO visitor_followup_history (followup_id, person_id, channel, kind, note, actor, happened_at) VALUES (@id, @person, @channel, @kind, @note, @actor, @now)", PrineZoDatabase.MelronorConnection);
        command.Parameters.AddWithValue("@id", followUpId);
        command.Parameters.AddWithValue("@person", personId);
        command.Parameters.AddWithValue("@channel", (string.IsNullOrWhiteSpace(channel) ? "follow-up" : channel.Trim()));
        command.Parameters.AddWithValue("@kind", (string.IsNullOrWhiteSpace(kind) ? "attempt" : kind.Trim()));
        string value = (note ?? string.Empty);
        command.Parameters.AddWithValue("@note", value);
        value = (actor ?? string.Empty);
        command.Parameters.AddWithValue("@actor", value);
        command.Parameters.AddWithValue("@now", now);
        command.ExecuteNonQuery();
    }
    /// <summary>
    /// Inserts the built-in English template for steps 1 to 4 of both the email and sms channels,
    /// which is eight candidate rows. Each one is inserted only when that channel and step pair is
    /// missing.
    /// </summary>
    private void SeedWelcomeSteps()
    {
        foreach (string text in new string[]
        {
            "email",
            "sms"
        })
        {
            for (int i = 1; i <= 4; i++)
            {
                VisitorWelcomeTemplate visitorWelcomeTemplate = PrineZoDatabase.BuiltInStep(text, i, "en");
                // The INSERT ... SELECT FROM DUAL WHERE NOT EXISTS form leaves existing rows,
                // including customized ones, untouched. Version 1 and is_custom 0 are literals
                // here, so BindStep's parameters are all this statement needs.
                using var command = new MySqlConnector.MySqlCommand("INSERT INTO visitor_welcome_steps (channel, step_number, enabled, delay_days, delay_hours, anchor, send_hour, send_minute, subject, body, template_version, is_custom) SELECT @channel, @step, @enabled, @days, @hours, @anchor, @hour, @minute, @subject, @body, 1, 0 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM visitor_welcome_steps WHERE channel=@channel AND step_number=@step)", PrineZoDatabase.MelronorConnection);
                PrineZoDatabase.BindStep(command, visitorWelcomeTemplate);
                command.ExecuteNonQuery();
            }
        }
    }
    /// <summary>
    /// Writes a template as a new row, or overwrites the existing one when the insert hits a
    /// duplicate key. The version and custom flag are bound here because BindStep does not bind
    /// them.
    /// </summary>
    private void UpsertStep(VisitorWelcomeTemplate template)
    {
        using var command = new MySqlConnector.MySqlCommand("INSERT INTO visitor_welcome_steps (channel, step_number, enabled, delay_days, delay_hours, anchor, send_hour, send_minute, subject, body, template_version, is_custom) VALUES (@channel, @step, @enabled, @days, @hours, @anchor, @hour, @minute, @subject, @body, @version, @custom) ON DUPLICATE KEY UPDATE enabled=@enabled, delay_days=@days, delay_hours=@hours, anchor=@anchor, send_hour=@hour, send_minute=@minute, subject=@subject, body=@body, template_version=@version, is_custom=@custom", PrineZoDatabase.MelronorConnection);
        PrineZoDatabase.BindStep(command, template);
        command.Parameters.AddWithValue("@version", template.TemplateVersion);
        // Binds 1 unless IsCustom is false.
        command.Parameters.AddWithValue("@custom", (template.IsCustom != false) ? 1 : 0);
        command.ExecuteNonQuery();
    }
    /// <summary>
    /// Binds the parameters shared by SeedWelcomeSteps and UpsertStep. The parameter names must
    /// stay in step with both SQL statements.
    /// </summary>
    private static void BindStep(MySqlConnector.MySqlCommand command, VisitorWelcomeTemplate template)
    {
        // A template without timing uses the default schedule for its step number.
        VisitorWelcomeStepTiming visitorWelcomeStepTiming = template.Timing ?? VisitorWelcomeSchedule.DefaultFor(template.StepNumber);
        command.Parameters.AddWithValue("@channel", template.Channel);
        command.Parameters.AddWithValue("@step", template.StepNumber);
        command.Parameters.AddWithValue("@enabled", (visitorWelcomeStepTiming.Enabled != false) ? 1 : 0);
        // Negative delays are stored as 0. For example, a DelayDays of -3 becomes 0.
        command.Parameters.AddWithValue("@days", Math.Max(0, visitorWelcomeStepTiming.DelayDays));
        command.Parameters.AddWithValue("@hours", Math.Max(0, visitorWelcomeStepTiming.DelayHours));
        // Only "Previous", in any letter case, is kept, and every other anchor is stored as
        // "Visit". For example, "previous" becomes "Previous", and an empty anchor becomes
        // "Visit".
        command.Parameters.AddWithValue("@anchor", (string.Equals(visitorWelcomeStepTiming.Anchor, "Previous", StringComparison.OrdinalIgnoreCase) ? "Previous" : "Visit"));
        // The hour and minute are clamped into clock range, so an hour of 25 becomes 23 and a
        // minute of -5 becomes 0. Without a send time, both are stored as NULL.
        command.Parameters.AddWithValue("@hour", visitorWelcomeStepTiming.HasSendTime ? ((object)Math.Clamp(visitorWelcomeStepTiming.SendHour, 0, 23)) : DBNull.Value);
        command.Parameters.AddWithValue("@minute", visitorWelcomeStepTiming.HasSendTime ? ((object)Math.Clamp(visitorWelcomeStepTiming.SendMinute, 0, 59)) : DBNull.Value);
        command.Parameters.AddWithValue("@subject", template.Subject ?? string.Empty);
        command.Parameters.AddWithValue("@body", template.Body ?? string.Empty);
    }
    /// <summary>
    /// Builds the uncustomized version 1 template for a channel, step and language from the default
    /// copy and the default schedule.
    /// </summary>
    private static VisitorWelcomeTemplate BuiltInStep(string channel, int step, string languageCode)
    {
        VisitorWelcomeDefaultText visitorWelcomeDefaultText = VisitorWelcomeCopy.TextFor(channel, step, languageCode);
        return new VisitorWelcomeTemplate
        {
            Channel = channel,
            StepNumber = step,
            Timing = VisitorWelcomeSchedule.DefaultFor(step),
            Subject = visitorWelcomeDefaultText.Subject,
            Body = visitorWelcomeDefaultText.Body,
            TemplateVersion = 1,
            IsCustom = false
        };
    }
    /// <summary>
    /// Turns a visitor_welcome_steps row back into a template. HasSendTime depends only on whether
    /// send_hour is NULL, so a set hour with a NULL minute reads back as that hour at minute 0.
    /// </summary>
    private static VisitorWelcomeTemplate ReadStep(MySqlConnector.MySqlDataReader reader)
    {
        int? sendHour = ReadNullableInt(reader, "send_hour");
        int? sendMinute = ReadNullableInt(reader, "send_minute");
        return new VisitorWelcomeTemplate
        {
            Channel = ReadString(reader, "channel"),
            StepNumber = ReadInt(reader, "step_number"),
            Subject = ReadString(reader, "subject"),
            Body = ReadString(reader, "body"),
            TemplateVersion = Math.Max(1, ReadInt(reader, "template_version")),
            IsCustom = ReadBool(reader, "is_custom", fallback: false),
            Timing = new VisitorWelcomeStepTiming(ReadInt(reader, "step_number"), ReadBool(reader, "enabled", fallback: true), ReadInt(reader, "delay_days"), ReadInt(reader, "delay_hours"), ReadString(reader, "anchor"), sendHour.HasValue, sendHour ?? 0, sendMinute ?? 0)
        };
    }
    /// <summary>
    /// Binds enrollment fields for a statement that uses these parameter names. A null status is
    /// stored as "active", and missing next-send and last-sent times are stored as NULL.
    /// </summary>
    private static void BindEnrollment(MySqlConnector.MySqlCommand command, VisitorWelcomeEnrollment enrollment)
    {
        command.Parameters.AddWithValue("@person", enrollment.PersonId);
        command.Parameters.AddWithValue("@channel", enrollment.Channel ?? string.Empty);
        command.Parameters.AddWithValue("@key", enrollment.ContactKey ?? string.Empty);
        command.Parameters.AddWithValue("@status", enrollment.Status ?? "active");
        command.Parameters.AddWithValue("@reason", enrollment.StopReason ?? string.Empty);
        command.Parameters.AddWithValue("@step", enrollment.NextStep);
        command.Parameters.AddWithValue("@next", enrollment.NextSendAt.HasValue ? ((object)enrollment.NextSendAt.Value) : DBNull.Value);
        command.Parameters.AddWithValue("@visit", enrollment.VisitAt);
        command.Parameters.AddWithValue("@enrolled", enrollment.EnrolledAt);
        command.Parameters.AddWithValue("@last", enrollment.LastSentAt.HasValue ? ((object)enrollment.LastSentAt.Value) : DBNull.Value);
        command.Parameters.AddWithValue("@source", enrollment.Source ?? string.Empty);
        command.Parameters.AddWithValue("@fails", enrollment.FailCount);
    }
    /// <summary>
    /// Maps an enrollment row. NULL visit and enrollment times become DateTime.MinValue, while the
    /// next-send and last-sent times stay null.
    /// </summary>
    private static VisitorWelcomeEnrollment ReadEnrollment(MySqlConnector.MySqlDataReader reader)
    {
        var visitorWelcomeEnrollment = new VisitorWelcomeEnrollment
        {
            EnrollmentId = ReadInt(reader, "enrollment_id"),
            PersonId = ReadInt(reader, "person_id"),
            Channel = ReadString(reader, "channel"),
            ContactKey = ReadString(reader, "contact_key"),
            Status = ReadString(reader, "status"),
            StopReason = ReadString(reader, "stop_reason"),
            NextStep = ReadInt(reader, "next_step"),
            NextSendAt = ReadDate(reader, "next_send_at"),
            VisitAt = (ReadDate(reader, "visit_at") ?? System.DateTime.MinValue),
            EnrolledAt = (ReadDate(reader, "enrolled_at") ?? System.DateTime.MinValue),
            LastSentAt = ReadDate(reader, "last_sent_at"),
            Source = ReadString(reader, "source"),
            FailCount = ReadInt(reader, "fail_count")
        };
        // The display name is trimmed of surrounding whitespace after the object is built.
        visitorWelcomeEnrollment.DisplayName = ReadString(reader, "display_name").Trim();
        return visitorWelcomeEnrollment;
    }
    /// <summary>
    /// Returns the id of an open follow-up for a canvass stop. It reuses the newest one for that
    /// stop that is not done, or creates one. It returns 0 for a non-positive stop id or on
    /// failure.
    /// </summary>
    public int OpenCanvassFollowUp(int stopId, string displayName, string placeLine, string phone, System.DateTime now)
    {
        if (stopId <= 0)
        {
            return 0;
        }
        EnsureVisitorWelcomeSchema();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return 0;
        }
        try
        {
            // This lookup lets repeated visits to the same stop share one open reminder, so each
            // call does not add another row.
            using (var command = new MySqlConnector.MySqlCommand("SELECT followup_id FROM visitor_followup WHERE canvass_stop_id=@stop AND status <> 'call_done' ORDER BY followup_id DESC LIMIT 1", PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@stop", stopId);
                object existingId = command.ExecuteScalar();
                if (existingId != null && existingId != DBNull.Value)
                {
                    return System.Convert.ToInt32(existingId);
                }
            }
            // A canvass follow-up has no linked person, so person_id is NULL. The name, place and
            // phone typed at the door are kept on the row itself, and ReadFollowUp falls back to
            // them.
            using (var command2 = new MySqlConnector.MySqlCommand("INSERT INTO visitor_followup (person_id, status, created_at, source, display_name, place_line, contact_phone, canvass_stop_id)\r\n                      VALUES (NULL, 'open', @now, 'canvass', @name, @place, @phone, @stop)", PrineZoDatabase.MelronorConnection))
            {
                command2.Parameters.AddWithValue("@now", now);
                // Values are cut to 200, 300 and 40 characters after trimming.
                command2.Parameters.AddWithValue("@name", PrineZoDatabase.TrimFollowUp(displayName, 200));
                command2.Parameters.AddWithValue("@place", PrineZoDatabase.TrimFollowUp(placeLine, 300));
                command2.Parameters.AddWithValue("@phone", PrineZoDatabase.TrimFollowUp(phone, 40));
                command2.Parameters.AddWithValue("@stop", stopId);
                command2.ExecuteNonQuery();
                // The id generated by the insert becomes the new follow-up's id. It is cast from
                // long to int.
                int lastInsertedId = (int)command2.LastInsertedId;
                // The history note is the untrimmed place line, and the history row uses person id
                // 0 and actor "canvass".
                this.InsertFollowUpHistory(lastInsertedId, 0, "follow-up", "opened", placeLine, "canvass", now);
                return lastInsertedId;
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("A neighborhood visit could not open a visitor follow-up for stop " + stopId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ". Nobody was added to the directory.", ex);
            return 0;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Trims surrounding whitespace, then cuts to max characters. For example, a 45-character phone
    /// with max 40 keeps its first 40 characters, and null becomes an empty string.
    /// </summary>
    private static string TrimFollowUp(string value, int max)
    {
        string text = (value ?? string.Empty).Trim();
        if (text.Length <= max)
        {
            return text;
        }
        return text.Substring(0, max);
    }
    /// <summary>
    /// Returns primary unless it is null, empty or whitespace, in which case it returns spare.
    /// </summary>
    private static string FirstOf(string primary, string spare)
    {
        if (!string.IsNullOrWhiteSpace(primary))
        {
            return primary;
        }
        return spare;
    }
    /// <summary>
    /// Maps a follow-up row joined with person columns. Columns read with ReadText may be missing
    /// from the result set without an error.
    /// </summary>
    private static VisitorFollowUpItem ReadFollowUp(MySqlConnector.MySqlDataReader reader)
    {
        var visitorFollowUpItem = new VisitorFollowUpItem
        {
            FollowUpId = ReadInt(reader, "followup_id"),
            PersonId = ReadInt(reader, "person_id"),
            Status = ReadString(reader, "status"),
            AssignedUserId = ReadNullableInt(reader, "assigned_user_id"),
            AssignedName = ReadString(reader, "assigned_name"),
            SnoozeUntil = ReadDate(reader, "snooze_until"),
            CallDoneAt = ReadDate(reader, "call_done_at"),
            CallDoneBy = ReadString(reader, "call_done_by"),
            CallNote = ReadString(reader, "call_note"),
            CreatedAt = (ReadDate(reader, "created_at") ?? System.DateTime.MinValue),
            FirstName = PrineZoDatabase.FirstOf(ReadString(reader, "FirstName"), ReadText(reader, "display_name")),
            LastName = ReadString(reader, "LastName"),
            Phone = PrineZoDatabase.FirstOf(ReadString(reader, "CellPhone"), ReadText(reader, "contact_phone")),
            PlaceLine = ReadText(reader, "place_line"),
            Email = ReadString(reader, "Email"),
            CallOptIn = ReadBool(reader, "call_opt_in", false),
            TextOptIn = ReadBool(reader, "text_opt_in", false),
            EmailOptIn = ReadBool(reader, "email_opt_in", false),
            SnoozeKind = ReadText(reader, "snooze_kind"),
            DoneChannel = ReadText(reader, "done_channel"),
            Source = ReadText(reader, "source")
        };
        // The raw visitor_thoughts text is passed through VisitorFollowUpItem.ShownThoughts before
        // it is stored on the item.
        visitorFollowUpItem.Thoughts = VisitorFollowUpItem.ShownThoughts(ReadText(reader, "visitor_thoughts"));
        return visitorFollowUpItem;
    }
    /// <summary>
    /// Stops every active or paused welcome series for one channel and contact key. It also clears
    /// next_send_at so no further step is scheduled. Errors are only logged.
    /// </summary>
    private void StopChannel(string channel, string contactKey, string reason)
    {
        EnsureVisitorWelcomeSchema();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return;
        }
        try
        {
            using (var command = new MySqlConnector.MySqlCommand("UPDATE visitor_welcome_enrollments SET status='stopped', stop_reason=@reason, next_send_at=NULL WHERE channel=@channel AND contact_key=@key AND status IN ('active','paused')", PrineZoDatabase.MelronorConnection))
            {
                // A null reason is stored as "no_consent".
                command.Parameters.AddWithValue("@reason", reason ?? "no_consent");
                command.Parameters.AddWithValue("@channel", channel);
                command.Parameters.AddWithValue("@key", contactKey);
                command.ExecuteNonQuery();
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A visitor welcome series could not be stopped.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Caps a detail string at 500 characters without trimming whitespace, unlike TrimFollowUp. For
    /// example, a 620-character detail keeps its first 500 characters.
    /// </summary>
    private static string TrimDetail(string detail)
    {
        string text = (detail ?? string.Empty);
        if (text.Length <= 500)
        {
            return text;
        }
        return text.Substring(0, 500);
    }
    /// <summary>
    /// Returns 0 when the column is missing from the result set or holds NULL. Missing columns
    /// surface as IndexOutOfRangeException from GetOrdinal, which is caught below.
    /// </summary>
    private static int ReadInt(MySqlConnector.MySqlDataReader reader, string column)
    {
        try
        {
            int ordinal = reader.GetOrdinal(column);
            if (!reader.IsDBNull(ordinal))
            {
                // Convert.ToInt32 accepts other numeric types such as long or decimal. A value
                // outside the int range throws OverflowException, which this method does not
                // catch.
                return System.Convert.ToInt32(reader.GetValue(ordinal));
            }
            return 0;
        }
        catch (IndexOutOfRangeException)
        {
        }
        return 0;
    }
    /// <summary>
    /// Like ReadInt, but NULL and a missing column give null, so callers can tell "not set" apart
    /// from 0.
    /// </summary>
    private static int? ReadNullableInt(MySqlConnector.MySqlDataReader reader, string column)
    {
        try
        {
            int ordinal = reader.GetOrdinal(column);
            if (!reader.IsDBNull(ordinal))
            {
                return new int?(System.Convert.ToInt32(reader.GetValue(ordinal)));
            }
            return default(int?);
        }
        catch (IndexOutOfRangeException)
        {
        }
        return default(int?);
    }
    /// <summary>
    /// Any non-zero number reads as true, so 2 counts as true. NULL or a missing column returns the
    /// caller's fallback.
    /// </summary>
    private static bool ReadBool(MySqlConnector.MySqlDataReader reader, string column, bool fallback)
    {
        try
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
            {
                return fallback;
            }
            return System.Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }
        catch (IndexOutOfRangeException)
        {
        }
        return fallback;
    }
    /// <summary>
    /// Wraps ReadString so that a column missing from the result set yields an empty string instead
    /// of an exception.
    /// </summary>
    private static string ReadText(MySqlConnector.MySqlDataReader reader, string column)
    {
        try
        {
            return PrineZoDatabase.ReadString(reader, column);
        }
        catch (IndexOutOfRangeException)
        {
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns null for a NULL or missing column. Callers that need a value substitute
    /// DateTime.MinValue.
    /// </summary>
    private static System.DateTime? ReadDate(MySqlConnector.MySqlDataReader reader, string column)
    {
        try
        {
            int ordinal = reader.GetOrdinal(column);
            if (!reader.IsDBNull(ordinal))
            {
                return new System.DateTime?(reader.GetDateTime(ordinal));
            }
            return default(DateTime?);
        }
        catch (IndexOutOfRangeException)
        {
        }
        return default(DateTime?);
    }
    /// <summary>
    /// Queues a prayer request from the website for approval and returns its new id, or -1 on
    /// failure. It is stored as Pending, inactive and unanswered, with no arrival notice sent yet.
    /// </summary>
    public int InsertPendingWebsitePrayer(PrineZoDatabase.PrayerRequest prayer)
    {
        // This runs before connecting so the approval columns used by the insert exist.
        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return -1;
        }
        try
        {
            using (var command = new MySqlConnector.MySqlCommand("\r\n                    INSERT INTO prayer_requests (\r\n                        submitter_firstname, submitter_lastname, email, phone,\r\n                        summarized_prayer_request, prayer_request,\r\n                        date_submitted, date_updated,\r\n                        include_in_powerpoint, staff_only, answered, active,\r\n                        approval_status, arrival_notice_sent)\r\n                    VALUES (\r\n                        @firstName, @lastName, @email, @phone,\r\n                        @summary, @full,\r\n                        @submitted, @updated,\r\n                        @slides, @staffOnly, 0, 0,\r\n                        'Pending', 0);", MelronorConnection))
            {
                command.Parameters.AddWithValue("@firstName", prayer.FirstName ?? string.Empty);
                command.Parameters.AddWithValue("@lastName", prayer.LastName ?? string.Empty);
                command.Parameters.AddWithValue("@email", prayer.Email ?? string.Empty);
                command.Parameters.AddWithValue("@phone", prayer.Phone ?? string.Empty);
                command.Parameters.AddWithValue("@summary", prayer.SummarizedPrayerRequest ?? string.Empty);
                command.Parameters.AddWithValue("@full", prayer.FullPrayerRequest ?? string.Empty);
                // An unset submission time, the default DateTime, is replaced with the current
                // local time. date_updated is always set to the current time.
                command.Parameters.AddWithValue("@submitted", (prayer.DateSubmitted == default(DateTime)) ? DateTime.Now : prayer.DateSubmitted);
                command.Parameters.AddWithValue("@updated", DateTime.Now);
                command.Parameters.AddWithValue("@slides", prayer.IncludeInPowerPoint);
                command.Parameters.AddWithValue("@staffOnly", prayer.StaffOnly);
                command.ExecuteNonQuery();
                return (int)command.LastInsertedId;
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("A website prayer request could not be queued.", ex);
            return -1;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
    /// <summary>
    /// Lists pending church-level prayer requests, newest first, with ties ordered by higher id
    /// first. The list stays empty when the connection fails and holds any rows already read when
    /// an error occurs.
    /// </summary>
    public System.Collections.Generic.List<PendingPrayerRow> GetPendingWebsitePrayers()
    {
        var list = new System.Collections.Generic.List<PendingPrayerRow>();
        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return list;
        }
        try
        {
            // Requests tied to a class or a notification, or with an approver kind other than
            // empty, NULL or 'Church', are left out.
            using var command = new MySqlConnector.MySqlCommand("\r\n                    SELECT id, submitter_firstname, submitter_lastname, email, phone,\r\n                           summarized_prayer_request, prayer_request, staff_only, arrival_notice_sent\r\n                    FROM prayer_requests\r\n                    WHERE approval_status = 'Pending'\r\n                      AND (class_id IS NULL OR class_id = 0)\r\n                      AND (notification_id IS NULL OR notification_id = 0)\r\n                      AND (approver_kind IS NULL OR approver_kind = '' OR approver_kind = 'Church')\r\n                    ORDER BY date_submitted DESC, id DESC;", PrineZoDatabase.MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                list.Add(new PendingPrayerRow
                {
                    Id = reader.GetInt32("id"),
                    FirstName = PrineZoDatabase.ReadString(reader, "submitter_firstname"),
                    LastName = PrineZoDatabase.ReadString(reader, "submitter_lastname"),
                    Email = PrineZoDatabase.ReadString(reader, "email"),
                    Phone = PrineZoDatabase.ReadString(reader, "phone"),
                    Summary = PrineZoDatabase.ReadString(reader, "summarized_prayer_request"),
                    Full = PrineZoDatabase.ReadString(reader, "prayer_request"),
                    StaffOnly = (!reader.IsDBNull(reader.GetOrdinal("staff_only")) && reader.GetBoolean("staff_only")),
                    NoticeSent = (!reader.IsDBNull(reader.GetOrdinal("arrival_notice_sent")) && reader.GetBoolean("arrival_notice_sent"))
                });
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogError("Pending prayer requests could not be read.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
        return list;
    }
}
}
