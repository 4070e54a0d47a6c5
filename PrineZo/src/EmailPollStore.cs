/*
 * Persists email polls in MySQL: poll rows, their answer options, the people each poll was sent
 * to, one vote row per person, per-person notices and a key–value settings table, all created on
 * demand by EnsureSchema. Public methods follow one shape: Open the shared PrineZoDatabase
 * connection, run EnsureSchema (People and EmailOptInIds skip it), query
 * PrineZoDatabase.MelronorConnection, log and swallow exceptions raised after Open, and Close in a
 * finally block. Private helpers such as ReadRecipients, ReplaceOptions and BindPoll never open or
 * close, so they only work inside one of those brackets. Save creates a poll as 'Draft', MarkSent
 * turns it 'Open', and Save refuses edits once an open poll has votes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MySqlConnector;
using PrineZo.Polls;

namespace PrineZo;

/// <summary>
/// Stores email polls with their answer choices, recipients, votes, notices
/// and the group-leader setting in the MySQL database.
/// </summary>
public static class EmailPollStore
{
    /// <summary>
    /// Setting key under which SetLeadersCanSend stores "1" or "0" in email_poll_settings and
    /// LeadersCanSend reads it back; changing it leaves any value stored under the old key unread.
    /// </summary>
    public const string LeadersCanSendKey = "GroupLeadersCanSend";

    /// <summary>Every poll, with the newest first.</summary>
    public static List<EmailPollSummary> List()
    {
        // Returned empty when the connection cannot be opened, so a caller cannot tell a failure
        // from a database with no polls.
        var polls = new List<EmailPollSummary>();

        if (!Open())
            return polls;

        try
        {
            // Runs before the select so that on a database without the tables they are created
            // rather than the query failing on a missing table.
            EnsureSchema();

            // PollId is AUTO_INCREMENT, so descending id order puts the most recently inserted
            // poll first. The reader ordinals 0 to 7 below follow this select list.
            const string sql =
                @"SELECT PollId, Question, Status, ClosesAtUtc, SentAtUtc, AudienceKind, AudienceId, OpensAtUtc
                      FROM email_polls ORDER BY PollId DESC";

            using (var command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
            using (var reader = command.ExecuteReader())
            {
                // Null columns get defaults instead of throwing: empty question, status "Draft",
                // audience id 0, and a null AudienceKind becomes an empty string that
                // ParseAudience turns into NotificationGroup. DATETIME values are relabelled as
                // UTC with SpecifyKind, which keeps the clock value unchanged.
                while (reader.Read())
                    polls.Add(new EmailPollSummary
                    {
                        PollId = reader.GetInt32(0),
                        Question = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                        Status = reader.IsDBNull(2) ? "Draft" : reader.GetString(2),
                        ClosesAtUtc = reader.IsDBNull(3)
                            ? null
                            : DateTime.SpecifyKind(reader.GetDateTime(3), DateTimeKind.Utc),
                        SentAtUtc = reader.IsDBNull(4)
                            ? null
                            : DateTime.SpecifyKind(reader.GetDateTime(4), DateTimeKind.Utc),
                        AudienceKind = ParseAudience(reader.IsDBNull(5) ? string.Empty : reader.GetString(5)),
                        AudienceId = reader.IsDBNull(6) ? 0 : reader.GetInt32(6),
                        OpensAtUtc = reader.IsDBNull(7)
                            ? null
                            : DateTime.SpecifyKind(reader.GetDateTime(7), DateTimeKind.Utc)
                    });
            }
        }
        catch (Exception exception)
        {
            // On error the list holds whatever rows were read before the failure, possibly none.
            SimpleFileLogger.LogError("Could not list email polls", exception);
        }
        finally
        {
            Close();
        }

        return polls;
    }

    /// <summary>Read a poll with its answer choices and recipients.</summary>
    public static EmailPollRecord Get(int pollId)
    {
        // Ids of zero or below are rejected before any connection is opened; null means not found,
        // invalid id, no connection or an error.
        if (pollId <= 0 || !Open())
            return null;

        try
        {
            EnsureSchema();

            const string sql =
                @"SELECT Question, Kind, IncludeMaybe, ClosesAtUtc, AudienceKind, AudienceId, AudienceLabel, Status,
                             OpensAtUtc, AllowMultiple, ShareEmail, ShareApp, ShareWebsite, RemindBeforeClose
                      FROM email_polls WHERE PollId = @id";

            // Filled from the main row first, then rebuilt further down once options and
            // recipients are loaded.
            EmailPollRecord record;
            using (var command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", pollId);

                // This reader is disposed at the end of its using block before the option query
                // runs; MySqlConnector allows only one open reader per connection, so the later
                // queries depend on that order.
                using (var reader = command.ExecuteReader())
                {
                    // Returning here still runs the finally block, so the connection is closed.
                    if (!reader.Read())
                        return null;

                    // Ordinals follow the select list, not the property order: OpensAtUtc is
                    // column 8 and the share flags are 10 to 12. Any Kind text other than
                    // "MultipleChoice" reads as YesNo. ShareByEmail is true when its column is
                    // null, matching that column's default of 1, while the other flags read null
                    // as false through Flag.
                    record = new EmailPollRecord
                    {
                        Definition = new EmailPollDefinition
                        {
                            PollId = pollId,
                            Question = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
                            Kind = reader.GetString(1) == "MultipleChoice"
                                ? EmailPollKind.MultipleChoice
                                : EmailPollKind.YesNo,
                            IncludeMaybe = !reader.IsDBNull(2) && reader.GetInt32(2) != 0,
                            ClosesAtUtc = reader.IsDBNull(3)
                                ? null
                                : DateTime.SpecifyKind(reader.GetDateTime(3), DateTimeKind.Utc),
                            OpensAtUtc = reader.IsDBNull(8)
                                ? null
                                : DateTime.SpecifyKind(reader.GetDateTime(8), DateTimeKind.Utc),
                            AllowMultiple = Flag(reader, 9),
                            ShareByEmail = reader.IsDBNull(10) || Flag(reader, 10),
                            ShareByApp = Flag(reader, 11),
                            OnMemberPage = Flag(reader, 12),
                            RemindBeforeClose = Flag(reader, 13)
                        },
                        AudienceKind = ParseAudience(reader.IsDBNull(4) ? string.Empty : reader.GetString(4)),
                        AudienceId = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                        AudienceLabel = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                        Status = reader.IsDBNull(7) ? "Draft" : reader.GetString(7)
                    };
                }
            }

            // Options come back sorted by SortOrder; a poll with no option rows gets an empty
            // list, not null.
            var options = new List<EmailPollOption>();
            const string optionSql =
                "SELECT OptionKey, Label, SortOrder FROM email_poll_options WHERE PollId = @id ORDER BY SortOrder";

            using (var command = new MySqlCommand(optionSql, PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", pollId);

                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        options.Add(new EmailPollOption
                        {
                            Key = reader.GetString(0),
                            Label = reader.GetString(1),
                            SortOrder = reader.GetInt32(2)
                        });
            }

            // The record is built a second time, copying every definition field and adding Options
            // and Recipients. A field added to EmailPollDefinition has to be copied here as well,
            // or Get returns it at its default value.
            record = new EmailPollRecord
            {
                Definition = new EmailPollDefinition
                {
                    PollId = pollId,
                    Question = record.Definition.Question,
                    Kind = record.Definition.Kind,
                    IncludeMaybe = record.Definition.IncludeMaybe,
                    OpensAtUtc = record.Definition.OpensAtUtc,
                    ClosesAtUtc = record.Definition.ClosesAtUtc,
                    AllowMultiple = record.Definition.AllowMultiple,
                    ShareByEmail = record.Definition.ShareByEmail,
                    ShareByApp = record.Definition.ShareByApp,
                    OnMemberPage = record.Definition.OnMemberPage,
                    RemindBeforeClose = record.Definition.RemindBeforeClose,
                    Options = options
                },
                AudienceKind = record.AudienceKind,
                AudienceId = record.AudienceId,
                AudienceLabel = record.AudienceLabel,
                Status = record.Status,
                Recipients = ReadRecipients(pollId)
            };

            return record;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read an email poll", exception);
            return null;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Save a poll. An open poll that already has votes is left unchanged.
    /// </summary>
    public static int Save(
        int pollId,
        string question,
        EmailPollKind kind,
        bool includeMaybe,
        DateTime? closesAtUtc,
        EmailPollAudienceKind audienceKind,
        int audienceId,
        string audienceLabel,
        IReadOnlyList<EmailPollOption> options,
        DateTime? opensAtUtc = null,
        bool allowMultiple = false,
        bool shareEmail = true,
        bool shareApp = false,
        bool shareWebsite = false,
        bool remindBeforeClose = false)
    {
        // Returns the poll id on success and 0 on any refusal or failure; a new poll takes its id
        // from the insert.
        if (!Open())
            return 0;

        try
        {
            EnsureSchema();
            // Only MultipleChoice is stored under its own name; every other kind value is stored
            // as "YesNo", which Get reads back the same way.
            var storedKind = kind == EmailPollKind.MultipleChoice ? "MultipleChoice" : "YesNo";
            var audience = AudienceText(audienceKind);

            // A pollId of zero or below means create a new row; any positive id means update that
            // row.
            if (pollId <= 0)
            {
                // New polls always start as 'Draft' with the server's UTC time as CreatedAtUtc;
                // SentAtUtc stays null until MarkSent sets it.
                const string insertSql =
                    @"INSERT INTO email_polls
                          (Question, Kind, IncludeMaybe, OpensAtUtc, ClosesAtUtc, AllowMultiple, ShareEmail, ShareApp, ShareWebsite, RemindBeforeClose,
                           AudienceKind, AudienceId, AudienceLabel, Status, CreatedAtUtc)
                          VALUES (@question, @kind, @maybe, @opens, @closes, @multiple, @shareEmail, @shareApp, @shareWeb, @remind,
                                  @audience, @audienceId, @label, 'Draft', UTC_TIMESTAMP())";

                using (var command = new MySqlCommand(insertSql, PrineZoDatabase.MelronorConnection))
                {
                    BindPoll(command, question, storedKind, includeMaybe, opensAtUtc, closesAtUtc, allowMultiple,
                        shareEmail, shareApp, shareWebsite, remindBeforeClose, audience, audienceId, audienceLabel);
                    command.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT value of the row just inserted, a long
                    // narrowed here to the INT column's range.
                    pollId = (int)command.LastInsertedId;
                }
            }
            else
            {
                // The WHERE clause lets edits through only for a 'Draft' poll or an 'Open' poll
                // with no rows in email_poll_votes. Example: an open poll with three votes matches
                // nothing, so Save returns 0 and the options stay as they were; a poll with any
                // other status is refused the same way.
                const string updateSql =
                    @"UPDATE email_polls
                          SET Question = @question, Kind = @kind, IncludeMaybe = @maybe, OpensAtUtc = @opens, ClosesAtUtc = @closes,
                              AllowMultiple = @multiple, ShareEmail = @shareEmail, ShareApp = @shareApp, ShareWebsite = @shareWeb,
                              RemindBeforeClose = @remind, AudienceKind = @audience, AudienceId = @audienceId, AudienceLabel = @label
                          WHERE PollId = @id AND (
                              Status = 'Draft'
                              OR (Status = 'Open' AND NOT EXISTS (SELECT 1 FROM email_poll_votes v WHERE v.PollId = email_polls.PollId))
                          )";

                using (var command = new MySqlCommand(updateSql, PrineZoDatabase.MelronorConnection))
                {
                    BindPoll(command, question, storedKind, includeMaybe, opensAtUtc, closesAtUtc, allowMultiple,
                        shareEmail, shareApp, shareWebsite, remindBeforeClose, audience, audienceId, audienceLabel);
                    // Only the update needs @id; BindPoll supplies every parameter shared with the
                    // insert.
                    command.Parameters.AddWithValue("@id", pollId);

                    // Zero rows also covers an id that does not exist, so a caller gets the same 0
                    // for a missing poll, a refused edit or an error.
                    if (command.ExecuteNonQuery() == 0)
                        return 0;
                }
            }

            // Reached only after a successful insert or a matched update; options are replaced
            // wholesale, so the list passed in must be the complete set.
            ReplaceOptions(pollId, options);
            return pollId;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save an email poll", exception);
            return 0;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>Record the people who were sent the poll and mark it open.</summary>
    public static bool MarkSent(int pollId, IReadOnlyList<EmailPollPerson> people)
    {
        // Recipients are replaced rather than appended, so calling MarkSent again leaves exactly
        // the latest list.
        if (pollId <= 0 || !Open())
            return false;

        try
        {
            EnsureSchema();

            using (var delete = new MySqlCommand(
                       "DELETE FROM email_poll_recipients WHERE PollId = @id",
                       PrineZoDatabase.MelronorConnection))
            {
                delete.Parameters.AddWithValue("@id", pollId);
                delete.ExecuteNonQuery();
            }

            // email_poll_recipients keys on (PollId, PersonId), so a person listed twice makes an
            // insert throw; the exception is logged, false is returned and the status update below
            // never runs.
            foreach (var person in people)
            {
                const string insert =
                    @"INSERT INTO email_poll_recipients (PollId, PersonId, DisplayName, Email)
                          VALUES (@poll, @person, @name, @email)";

                using (var command = new MySqlCommand(insert, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@poll", pollId);
                    command.Parameters.AddWithValue("@person", person.PersonId);
                    // Null names and emails are stored as empty strings because both columns are
                    // NOT NULL.
                    command.Parameters.AddWithValue("@name", person.Name ?? string.Empty);
                    command.Parameters.AddWithValue("@email", person.Email ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }

            // Status is set last, so the poll only turns 'Open' after every recipient insert
            // succeeded; SentAtUtc uses the database server's UTC clock, and calling this again on
            // an open poll refreshes it.
            using (var update = new MySqlCommand(
                       "UPDATE email_polls SET Status = 'Open', SentAtUtc = UTC_TIMESTAMP() WHERE PollId = @id",
                       PrineZoDatabase.MelronorConnection))
            {
                update.Parameters.AddWithValue("@id", pollId);
                update.ExecuteNonQuery();
            }

            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not mark an email poll sent", exception);
            return false;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>Replace the local copy with the one answer each person made.</summary>
    public static bool ReplaceVotes(int pollId, IReadOnlyList<EmailPollVote> votes)
    {
        // All existing votes for the poll are deleted first, so the given list becomes the full
        // set; an empty list clears every vote.
        if (pollId <= 0 || !Open())
            return false;

        try
        {
            EnsureSchema();

            using (var delete = new MySqlCommand(
                       "DELETE FROM email_poll_votes WHERE PollId = @id",
                       PrineZoDatabase.MelronorConnection))
            {
                delete.Parameters.AddWithValue("@id", pollId);
                delete.ExecuteNonQuery();
            }

            // The (PollId, PersonId) primary key allows one row per person; two votes from the
            // same person make the second insert throw, which is logged and turns the result
            // false.
            foreach (var vote in votes)
            {
                const string insert =
                    @"INSERT INTO email_poll_votes (PollId, PersonId, OptionKey, AnsweredAtUtc)
                          VALUES (@poll, @person, @option, @when)";

                using (var command = new MySqlCommand(insert, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@poll", pollId);
                    command.Parameters.AddWithValue("@person", vote.PersonId);
                    command.Parameters.AddWithValue("@option", vote.OptionKey);
                    // The time is stored as passed in; no SpecifyKind or conversion is applied on
                    // the way into the database.
                    command.Parameters.AddWithValue("@when", vote.AnsweredAtUtc);
                    command.ExecuteNonQuery();
                }
            }

            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not store poll votes", exception);
            return false;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>Read the local copy of everyone who has answered.</summary>
    public static List<EmailPollVote> Votes(int pollId)
    {
        // Rows come back in no stated order, since the query has no ORDER BY.
        var votes = new List<EmailPollVote>();

        if (pollId <= 0 || !Open())
            return votes;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       "SELECT PersonId, OptionKey, AnsweredAtUtc FROM email_poll_votes WHERE PollId = @id",
                       PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", pollId);

                using (var reader = command.ExecuteReader())
                {
                    // A null OptionKey reads as empty and a null AnsweredAtUtc as the current UTC
                    // time, so such an entry's time differs from one call to the next.
                    while (reader.Read())
                        votes.Add(new EmailPollVote
                        {
                            PersonId = reader.GetInt32(0),
                            OptionKey = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            AnsweredAtUtc = reader.IsDBNull(2)
                                ? DateTime.UtcNow
                                : DateTime.SpecifyKind(reader.GetDateTime(2), DateTimeKind.Utc)
                        });
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read poll votes", exception);
        }
        finally
        {
            Close();
        }

        return votes;
    }

    /// <summary>Load the active people among the given ids, with their names and email addresses.</summary>
    public static List<EmailPollPerson> People(IReadOnlyList<int> personIds)
    {
        // Results follow database order, not the order of personIds, and ids with no people row
        // are simply absent.
        var people = new List<EmailPollPerson>();

        // Null or empty input returns before any database work, including the deceased-id lookup.
        if (personIds == null || personIds.Count == 0)
            return people;

        // The deceased ids are fetched before Open and handed to PersonStatus.IsActive for each id
        // below; an exception here is not caught by this method.
        var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();

        if (!Open())
            return people;

        try
        {
            var active = new List<int>();
            var seen = new HashSet<int>();

            // Non-positive ids and those IsActive rejects are dropped, and the HashSet keeps only
            // the first of any repeats. Example: input [5, 0, 5, 9] with 9 rejected gives active
            // [5].
            foreach (var id in personIds)
            {
                if (id <= 0 || !PersonStatus.IsActive(id, deceased))
                    continue;

                if (seen.Add(id))
                    active.Add(id);
            }

            if (active.Count == 0)
                return people;

            using (var command = new MySqlCommand { Connection = PrineZoDatabase.MelronorConnection })
            {
                var placeholders = new List<string>();

                // One named parameter per id keeps the values out of the SQL text, and
                // InvariantCulture keeps the parameter names in plain digits. Example: active [5,
                // 7] gives "IN (@p0, @p1)" with @p0 = 5 and @p1 = 7.
                for (var i = 0; i < active.Count; i++)
                {
                    var name = "@p" + i.ToString(CultureInfo.InvariantCulture);
                    placeholders.Add(name);
                    command.Parameters.AddWithValue(name, active[i]);
                }

                command.CommandText =
                    "SELECT PersonId, FirstName, LastName, PreferredName, Email FROM people WHERE PersonId IN (" +
                    string.Join(", ", placeholders) + ")";

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Name comes from SundaySchoolNames.PersonLabel given first, last and
                        // preferred name, each null read as empty; EmailOptIn is not set here,
                        // unlike ReadRecipients.
                        people.Add(new EmailPollPerson
                        {
                            PersonId = reader.GetInt32(0),
                            Name = SundaySchoolNames.PersonLabel(
                                reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                reader.IsDBNull(3) ? string.Empty : reader.GetString(3)),
                            Email = reader.IsDBNull(4) ? string.Empty : reader.GetString(4)
                        });
                    }
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read people for a poll", exception);
        }
        finally
        {
            Close();
        }

        return people;
    }

    /// <summary>The people who are registered for email notifications.</summary>
    public static HashSet<int> EmailOptInIds()
    {
        // DISTINCT plus the HashSet give each person once, however many registrations they have.
        // EnsureSchema does not create this table and is not called here.
        var ids = new HashSet<int>();

        if (!Open())
            return ids;

        try
        {
            using var command = new MySqlCommand(
                "SELECT DISTINCT PersonId FROM NotificationEmailRegistrations",
                PrineZoDatabase.MelronorConnection);
            using var reader = command.ExecuteReader();

            while (reader.Read())
                ids.Add(reader.GetInt32(0));
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read email opt-in", exception);
        }
        finally
        {
            Close();
        }

        return ids;
    }

    /// <summary>
    /// Runs on the connection its caller already opened and neither opens nor closes it; Get calls
    /// it inside its own try. Rows are sorted by DisplayName, and every recipient read here gets
    /// EmailOptIn set to true without any registration lookup.
    /// </summary>
    private static List<EmailPollPerson> ReadRecipients(int pollId)
    {
        var recipients = new List<EmailPollPerson>();

        using var command = new MySqlCommand(
            "SELECT PersonId, DisplayName, Email FROM email_poll_recipients WHERE PollId = @id ORDER BY DisplayName",
            PrineZoDatabase.MelronorConnection);
        command.Parameters.AddWithValue("@id", pollId);

        using var reader = command.ExecuteReader();

        while (reader.Read())
            recipients.Add(new EmailPollPerson
            {
                PersonId = reader.GetInt32(0),
                Name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                Email = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                EmailOptIn = true
            });

        return recipients;
    }

    /// <summary>
    /// Deletes every option of the poll, then inserts the given ones in list order with their own
    /// keys and SortOrder, which Get later sorts by. It needs an open connection, and Save calls it
    /// only after the poll row was inserted or its update matched.
    /// </summary>
    private static void ReplaceOptions(int pollId, IReadOnlyList<EmailPollOption> options)
    {
        using (var delete = new MySqlCommand(
                   "DELETE FROM email_poll_options WHERE PollId = @id",
                   PrineZoDatabase.MelronorConnection))
        {
            delete.Parameters.AddWithValue("@id", pollId);
            delete.ExecuteNonQuery();
        }

        // An empty list leaves the poll with no options at all.
        foreach (var option in options)
        {
            const string insert =
                @"INSERT INTO email_poll_options (PollId, OptionKey, Label, SortOrder)
                      VALUES (@poll, @key, @label, @sort)";

            using (var command = new MySqlCommand(insert, PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@poll", pollId);
                command.Parameters.AddWithValue("@key", option.Key);
                command.Parameters.AddWithValue("@label", option.Label);
                command.Parameters.AddWithValue("@sort", option.SortOrder);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Binds the parameter names used by both the insert and the update in Save, so a column added
    /// to one SQL text needs its parameter here and in the other. Booleans go in as 1 or 0 for the
    /// TINYINT(1) columns, and a missing open or close time goes in as DBNull so the column stays
    /// NULL.
    /// </summary>
    private static void BindPoll(
        MySqlCommand command,
        string question,
        string kind,
        bool includeMaybe,
        DateTime? opensAtUtc,
        DateTime? closesAtUtc,
        bool allowMultiple,
        bool shareEmail,
        bool shareApp,
        bool shareWebsite,
        bool remindBeforeClose,
        string audience,
        int audienceId,
        string audienceLabel)
    {
        command.Parameters.AddWithValue("@question", question);
        command.Parameters.AddWithValue("@kind", kind);
        command.Parameters.AddWithValue("@maybe", includeMaybe ? 1 : 0);
        command.Parameters.AddWithValue("@opens", opensAtUtc.HasValue ? (object)opensAtUtc.Value : DBNull.Value);
        command.Parameters.AddWithValue("@closes", closesAtUtc.HasValue ? (object)closesAtUtc.Value : DBNull.Value);
        command.Parameters.AddWithValue("@multiple", allowMultiple ? 1 : 0);
        command.Parameters.AddWithValue("@shareEmail", shareEmail ? 1 : 0);
        command.Parameters.AddWithValue("@shareApp", shareApp ? 1 : 0);
        command.Parameters.AddWithValue("@shareWeb", shareWebsite ? 1 : 0);
        command.Parameters.AddWithValue("@remind", remindBeforeClose ? 1 : 0);
        command.Parameters.AddWithValue("@audience", audience);
        command.Parameters.AddWithValue("@audienceId", audienceId);
        // The AudienceLabel column is NOT NULL, so a null label is stored as an empty string.
        command.Parameters.AddWithValue("@label", audienceLabel ?? string.Empty);
    }

    /// <summary>
    /// Reads a TINYINT column as a bool: null and 0 give false, any other value gives true.
    /// </summary>
    private static bool Flag(MySqlDataReader reader, int ordinal)
    {
        return !reader.IsDBNull(ordinal) && reader.GetInt32(ordinal) != 0;
    }

    /// <summary>
    /// True only when the text returned by MemberFieldRead.Text is exactly "1"; any other text, no
    /// connection or an error gives false.
    /// </summary>
    public static bool LeadersCanSend()
    {
        if (!Open())
            return false;

        try
        {
            EnsureSchema();

            using var command = new MySqlCommand(
                "SELECT SettingValue FROM email_poll_settings WHERE SettingKey = @key",
                PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@key", LeadersCanSendKey);

            return string.Equals(MemberFieldRead.Text(command), "1", StringComparison.Ordinal);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read the group-leader poll setting", exception);
            return false;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Upsert on the SettingKey primary key: the first call inserts the row, later calls overwrite
    /// its value. Failures are only logged, so the caller is not told when the setting was not
    /// saved.
    /// </summary>
    public static void SetLeadersCanSend(bool allowed)
    {
        if (!Open())
            return;

        try
        {
            EnsureSchema();

            const string sql =
                @"INSERT INTO email_poll_settings (SettingKey, SettingValue)
                      VALUES (@key, @value)
                      ON DUPLICATE KEY UPDATE SettingValue = @value";

            using var command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@key", LeadersCanSendKey);
            command.Parameters.AddWithValue("@value", allowed ? "1" : "0");
            command.ExecuteNonQuery();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save the group-leader poll setting", exception);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>Create the email-poll tables the first time they are needed.</summary>
    public static void EnsureTables()
    {
        // Lets callers build the schema up front inside its own Open/Close bracket, since
        // EnsureSchema itself expects an already open connection.
        if (!Open())
            return;

        try
        {
            EnsureSchema();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Email poll tables were not created.", exception);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Runs on nearly every public call, against the connection the caller opened. Each CREATE uses
    /// IF NOT EXISTS, so repeating it leaves an existing table as it is; the statements go to
    /// PrineZoDatabase.TryEnsureTable one table at a time.
    /// </summary>
    private static void EnsureSchema()
    {
        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS email_polls (
                    PollId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    Question VARCHAR(500) NOT NULL,
                    Kind VARCHAR(32) NOT NULL,
                    IncludeMaybe TINYINT(1) NOT NULL DEFAULT 0,
                    ClosesAtUtc DATETIME NULL,
                    AudienceKind VARCHAR(32) NOT NULL,
                    AudienceId INT NOT NULL DEFAULT 0,
                    AudienceLabel VARCHAR(200) NOT NULL DEFAULT '',
                    Status VARCHAR(32) NOT NULL DEFAULT 'Draft',
                    CreatedAtUtc DATETIME NOT NULL,
                    SentAtUtc DATETIME NULL,
                    OpensAtUtc DATETIME NULL,
                    AllowMultiple TINYINT(1) NOT NULL DEFAULT 0,
                    ShareEmail TINYINT(1) NOT NULL DEFAULT 1,
                    ShareApp TINYINT(1) NOT NULL DEFAULT 0,
                    ShareWebsite TINYINT(1) NOT NULL DEFAULT 0,
                    RemindBeforeClose TINYINT(1) NOT NULL DEFAULT 0,
                    ReminderSent TINYINT(1) NOT NULL DEFAULT 0
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS email_poll_options (
                    OptionId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    PollId INT NOT NULL,
                    OptionKey VARCHAR(32) NOT NULL,
                    Label VARCHAR(80) NOT NULL,
                    SortOrder INT NOT NULL,
                    KEY idx_email_poll_options_poll (PollId)
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        // The (PollId, PersonId) primary key allows each person once per poll.
        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS email_poll_recipients (
                    PollId INT NOT NULL,
                    PersonId INT NOT NULL,
                    DisplayName VARCHAR(200) NOT NULL,
                    Email VARCHAR(200) NOT NULL,
                    PRIMARY KEY (PollId, PersonId)
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        // Same key as the recipients table: at most one stored answer per person per poll, which
        // ReplaceVotes and SaveLocalVote both depend on.
        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS email_poll_votes (
                    PollId INT NOT NULL,
                    PersonId INT NOT NULL,
                    OptionKey VARCHAR(32) NOT NULL,
                    AnsweredAtUtc DATETIME NOT NULL,
                    PRIMARY KEY (PollId, PersonId)
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS email_poll_settings (
                    SettingKey VARCHAR(64) NOT NULL PRIMARY KEY,
                    SettingValue VARCHAR(16) NOT NULL
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        // The unique key on (PollId, PersonId) is what lets AddNotices use INSERT IGNORE to skip
        // people who already have a notice for a poll.
        using (var command = new MySqlCommand(
                   @"
                CREATE TABLE IF NOT EXISTS poll_notices (
                    NoticeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    PollId INT NOT NULL,
                    PersonId INT NOT NULL,
                    Question VARCHAR(500) NOT NULL,
                    CreatedAtUtc DATETIME NOT NULL,
                    ReadAtUtc DATETIME NULL,
                    UNIQUE KEY uq_poll_notice (PollId, PersonId)
                )",
                   PrineZoDatabase.MelronorConnection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        // Each column named here also appears in the CREATE TABLE for email_polls; a new column
        // needs listing in both places so that tables created before it get it too.
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "OpensAtUtc", "DATETIME NULL");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "AllowMultiple",
            "TINYINT(1) NOT NULL DEFAULT 0");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "ShareEmail",
            "TINYINT(1) NOT NULL DEFAULT 1");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "ShareApp",
            "TINYINT(1) NOT NULL DEFAULT 0");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "ShareWebsite",
            "TINYINT(1) NOT NULL DEFAULT 0");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "RemindBeforeClose",
            "TINYINT(1) NOT NULL DEFAULT 0");
        PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "email_polls", "ReminderSent",
            "TINYINT(1) NOT NULL DEFAULT 0");
    }

    /// <summary>
    /// Counts vote rows, which the primary key limits to one per person, so the result is the
    /// number of people who answered.
    /// </summary>
    public static int VoteCount(int pollId)
    {
        if (pollId <= 0 || !Open())
            return 0;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       "SELECT COUNT(*) FROM email_poll_votes WHERE PollId = @id",
                       PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", pollId);
                // The scalar arrives as a 64-bit integer, so it is converted rather than cast, and
                // the null checks give 0 instead of throwing.
                var value = command.ExecuteScalar();
                return value == null || value == DBNull.Value
                    ? 0
                    : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not count poll votes", exception);
            return 0;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Only ClosesAtUtc moves to the server's current UTC time; Status stays 'Open'. False means
    /// the poll is missing, not 'Open' or the update failed, so a draft cannot be closed this way.
    /// </summary>
    public static bool CloseNow(int pollId)
    {
        if (pollId <= 0 || !Open())
            return false;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       @"UPDATE email_polls SET ClosesAtUtc = UTC_TIMESTAMP()
                      WHERE PollId = @id AND Status = 'Open'",
                       PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", pollId);
                return command.ExecuteNonQuery() > 0;
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not close a poll", exception);
            return false;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Replaces one person's answer: their existing row is deleted first, so the insert below
    /// cannot collide on the (PollId, PersonId) key.
    /// </summary>
    public static bool SaveLocalVote(int pollId, int personId, string optionKey, DateTime whenUtc)
    {
        if (pollId <= 0 || personId <= 0 || !Open())
            return false;

        try
        {
            EnsureSchema();

            using (var delete = new MySqlCommand(
                       "DELETE FROM email_poll_votes WHERE PollId = @poll AND PersonId = @person",
                       PrineZoDatabase.MelronorConnection))
            {
                delete.Parameters.AddWithValue("@poll", pollId);
                delete.Parameters.AddWithValue("@person", personId);
                delete.ExecuteNonQuery();
            }

            // Null or blank keys trim to empty and end the call after the delete, which withdraws
            // the vote and still reports success. Example: " Yes " is stored as "Yes", while "   "
            // only removes the old vote.
            var text = (optionKey ?? string.Empty).Trim();
            if (text.Length == 0)
                return true;

            using var command = new MySqlCommand(
                @"INSERT INTO email_poll_votes (PollId, PersonId, OptionKey, AnsweredAtUtc)
                      VALUES (@poll, @person, @option, @when)",
                PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@poll", pollId);
            command.Parameters.AddWithValue("@person", personId);
            command.Parameters.AddWithValue("@option", text);
            command.Parameters.AddWithValue("@when", whenUtc);
            command.ExecuteNonQuery();

            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not store one poll vote", exception);
            return false;
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// The question text is copied into each notice row. People with non-positive ids are skipped,
    /// and INSERT IGNORE drops rows that would collide with the unique (PollId, PersonId) key, so
    /// repeating the call adds nothing for people who already have a notice for this poll.
    /// </summary>
    public static void AddNotices(int pollId, string question, IReadOnlyList<EmailPollPerson> people)
    {
        if (pollId <= 0 || people == null || people.Count == 0 || !Open())
            return;

        try
        {
            EnsureSchema();

            foreach (var person in people)
            {
                if (person.PersonId <= 0)
                    continue;

                using var command = new MySqlCommand(
                    @"INSERT IGNORE INTO poll_notices (PollId, PersonId, Question, CreatedAtUtc)
                          VALUES (@poll, @person, @question, UTC_TIMESTAMP())",
                    PrineZoDatabase.MelronorConnection);
                command.Parameters.AddWithValue("@poll", pollId);
                command.Parameters.AddWithValue("@person", person.PersonId);
                command.Parameters.AddWithValue("@question", question ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not store poll notices", exception);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Lists poll ids of this person's unread notices, newest notice first by NoticeId; the unique
    /// key means each poll appears at most once.
    /// </summary>
    public static List<int> UnreadNoticePolls(int personId)
    {
        var ids = new List<int>();

        if (personId <= 0 || !Open())
            return ids;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       @"SELECT PollId FROM poll_notices
                      WHERE PersonId = @person AND ReadAtUtc IS NULL
                      ORDER BY NoticeId DESC",
                       PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@person", personId);

                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        ids.Add(reader.GetInt32(0));
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read poll notices", exception);
        }
        finally
        {
            Close();
        }

        return ids;
    }

    /// <summary>
    /// Marks every unread notice of the person in one update, not per poll, so UnreadNoticePolls
    /// returns an empty list until AddNotices writes new ones.
    /// </summary>
    public static void MarkNoticesRead(int personId)
    {
        if (personId <= 0 || !Open())
            return;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       @"UPDATE poll_notices SET ReadAtUtc = UTC_TIMESTAMP()
                      WHERE PersonId = @person AND ReadAtUtc IS NULL",
                       PrineZoDatabase.MelronorConnection))
            {
                command.Parameters.AddWithValue("@person", personId);
                command.ExecuteNonQuery();
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not mark poll notices read", exception);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Selects open polls that asked for a reminder, have a closing time and are not yet flagged
    /// ReminderSent. No time window is applied: a poll closing weeks away is returned like one
    /// closing soon, and a poll whose ClosesAtUtc has passed is returned too while its status is
    /// still 'Open'.
    /// </summary>
    public static List<int> ReminderPollIds()
    {
        var ids = new List<int>();

        if (!Open())
            return ids;

        try
        {
            EnsureSchema();

            using (var command = new MySqlCommand(
                       @"SELECT PollId FROM email_polls
                      WHERE Status = 'Open' AND RemindBeforeClose = 1 AND ReminderSent = 0 AND ClosesAtUtc IS NOT NULL",
                       PrineZoDatabase.MelronorConnection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    ids.Add(reader.GetInt32(0));
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not list poll reminders", exception);
        }
        finally
        {
            Close();
        }

        return ids;
    }

    /// <summary>
    /// Sets the flag that takes the poll out of ReminderPollIds; no method here clears it again,
    /// and Save's update leaves it alone.
    /// </summary>
    public static void MarkReminderSent(int pollId)
    {
        if (pollId <= 0 || !Open())
            return;

        try
        {
            EnsureSchema();

            using var command = new MySqlCommand(
                "UPDATE email_polls SET ReminderSent = 1 WHERE PollId = @id",
                PrineZoDatabase.MelronorConnection);
            command.Parameters.AddWithValue("@id", pollId);
            command.ExecuteNonQuery();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not mark a poll reminder sent", exception);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Connects the shared PrineZoDatabase.Instance; a false result makes each public method return
    /// its empty or failure value before touching the database.
    /// </summary>
    private static bool Open()
    {
        return PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization);
    }

    /// <summary>
    /// Disconnects that shared instance; public methods call it in finally so it runs on every path
    /// after a successful Open.
    /// </summary>
    private static void Close()
    {
        PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
    }

    /// <summary>
    /// Stored text for each audience kind, which has to stay the exact inverse of ParseAudience;
    /// NotificationGroup and any unlisted value become "Group".
    /// </summary>
    private static string AudienceText(EmailPollAudienceKind kind)
    {
        return kind switch
        {
            EmailPollAudienceKind.Team => "Team",
            EmailPollAudienceKind.SelectedPeople => "People",
            EmailPollAudienceKind.Newsletter => "Newsletter",
            EmailPollAudienceKind.AllMembers => "Members",
            _ => "Group"
        };
    }

    /// <summary>
    /// Any text not listed, including "Group", an empty string from a null column or an unknown
    /// value, reads as NotificationGroup, so that kind round-trips only through the default arm.
    /// </summary>
    private static EmailPollAudienceKind ParseAudience(string value)
    {
        return value switch
        {
            "Team" => EmailPollAudienceKind.Team,
            "People" => EmailPollAudienceKind.SelectedPeople,
            "Newsletter" => EmailPollAudienceKind.Newsletter,
            "Members" => EmailPollAudienceKind.AllMembers,
            _ => EmailPollAudienceKind.NotificationGroup
        };
    }
}
