/*
 * Persists the visitor welcome campaign, consent records, enrollments, send log, follow-up
 * recipients and follow-up queue in MySQL tables. Every public method follows the same pattern:
 * ensure the schema, open the shared MelronorConnection, run parameterised SQL, and close the
 * connection in a finally block. Failures are logged and swallowed, so callers get an empty list,
 * 0, null or an unchanged object rather than an exception. Template versions and consent
 * timestamps are worked out by reading the existing row first and then writing back with an
 * upsert. The two queue listings drop rows for people the people database reports as deceased, and
 * this happens after the connection is closed.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace PrineZo
{
	public partial class PrineZoDatabase
	  {
		  #region Visitor Welcome

		// Stores the operator's edited version in the deliberate row for this channel and step.
		// Saving a changed copy counts as a new version, since an earlier one may already have
		// gone out and each send records the version it used.
		public void SaveVisitorWelcomeStep(VisitorWelcomeTemplate template, string languageCode)
		{
			// A null template is ignored before any connection is opened.
			if (template == null) { return; }
			EnsureVisitorWelcomeSchema();
			// When the connection cannot be opened the method returns silently, and the caller's
			// template is left untouched.
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				// Decide whether the text is custom by comparing it to what ships in the
				// program, not by trusting the caller to say so.
				VisitorWelcomeDefaultText builtIn = VisitorWelcomeCopy.TextFor(template.Channel, template.StepNumber, languageCode);
				// Null subject and body are treated as empty so they can be compared with the
				// shipped text.
				bool isCustom = !string.Equals(template.Subject ?? string.Empty, builtIn.Subject, StringComparison.Ordinal)
					|| !string.Equals(template.Body ?? string.Empty, builtIn.Body, StringComparison.Ordinal);

				// The caller's version is clamped to at least 1. It is only a fallback, because a
				// stored row's version replaces it below.
				int version = template.TemplateVersion < 1 ? 1 : template.TemplateVersion;

				// A custom text gains a version when it newly becomes custom or when its
				// stored text changes.
				string oldSubject = string.Empty;
				string oldBody = string.Empty;
				// Records whether a row already exists, so that a first save is never counted as a
				// text change.
				bool existed = false;

				using (MySqlCommand find = new MySqlCommand("SELECT subject, body, template_version FROM visitor_welcome_steps WHERE channel=@channel AND step_number=@step", MelronorConnection))
				{
					find.Parameters.AddWithValue("@channel", template.Channel ?? string.Empty);
					find.Parameters.AddWithValue("@step", template.StepNumber);
					using (MySqlDataReader row = find.ExecuteReader())
					{
						if (row.Read())
						{
							existed = true;
							oldSubject = row.IsDBNull(0) ? string.Empty : row.GetString(0);
							oldBody = row.IsDBNull(1) ? string.Empty : row.GetString(1);
							// When a row exists, its stored version is the base that gets
							// incremented. A null stored version keeps the clamped caller value.
							version = row.IsDBNull(2) ? version : Convert.ToInt32(row.GetValue(2));
						}
					}
				}

				// Compares the incoming text with the stored row, not with the built-in copy. For
				// example, editing an already-custom step from "Hi" to "Hello" sets this flag.
				bool textChanged = existed
					&& (!string.Equals(oldSubject, template.Subject ?? string.Empty, StringComparison.Ordinal)
						|| !string.Equals(oldBody, template.Body ?? string.Empty, StringComparison.Ordinal));

				// Worked example: the stored version is 3. If the incoming text differs from the
				// shipped copy and the caller's IsCustom was false, or the stored text changed,
				// the version becomes 4. Text that matches the shipped copy keeps 3 and is saved
				// as not custom.
				if (isCustom && (!template.IsCustom || textChanged))
				{
					version += 1;
				}

				// The template object is updated in place, so the caller sees the computed flag
				// and version after the call.
				template.IsCustom = isCustom;
				template.TemplateVersion = version;

				// UpsertStep runs while the connection opened above is still live.
				UpsertStep(template);
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome step could not be saved.", ex);
			}
			finally
			{
				// Runs even after an exception, so the shared connection is not left open.
				DisconnectFromMySqlDatabase();
			}
		}

		// Puts a step back to the shipped copy. The version still moves on, so the reset
		// text is recorded as a new version.
		public VisitorWelcomeTemplate ResetVisitorWelcomeStep(string channel, int stepNumber, string languageCode)
		{
			// The shipped copy is built before connecting. It is returned even when the connection
			// fails, in which case nothing is stored and the template keeps whatever version
			// BuiltInStep set.
			VisitorWelcomeTemplate template = BuiltInStep(channel, stepNumber, languageCode);

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return template; }

			try
			{
				// With no stored row or a null version, previous stays 1, so the reset writes
				// version 2.
				int previous = 1;
				using (MySqlCommand find = new MySqlCommand("SELECT template_version FROM visitor_welcome_steps WHERE channel=@channel AND step_number=@step", MelronorConnection))
				{
					find.Parameters.AddWithValue("@channel", template.Channel);
					find.Parameters.AddWithValue("@step", template.StepNumber);
					// A null or DBNull result from this read leaves previous at 1.
					object value = MemberFieldRead.Value(find);
					if (value != null && value != DBNull.Value) { previous = Convert.ToInt32(value); }
				}

				// The new version is always one past the stored one, even if the stored text
				// already matched the shipped copy.
				template.TemplateVersion = previous + 1;
				template.IsCustom = false;
				UpsertStep(template);
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome step could not be reset.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// The returned template carries the new version only when the upsert path was reached
			// without an exception.
			return template;
		}

		// ----- Consent -----------------------------------------------------------------

		public List<VisitorConsentRow> ReadVisitorConsent(int personId)
		{
			List<VisitorConsentRow> rows = new List<VisitorConsentRow>();
			// Zero or negative ids return an empty list without touching the database.
			if (personId <= 0) { return rows; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return rows; }

			try
			{
				using (MySqlCommand command = new MySqlCommand("SELECT * FROM visitor_consent WHERE person_id=@id", MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", personId);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// PersonId comes from the argument rather than the row. ConsentedAt
							// and RevokedAt stay null where the columns are null.
							rows.Add(new VisitorConsentRow
							{
								PersonId = personId,
								Channel = ReadString(reader, "channel"),
								OptedIn = ReadBool(reader, "opted_in", false),
								ConsentedAt = ReadDate(reader, "consented_at"),
								Source = ReadString(reader, "consent_source"),
								RevokedAt = ReadDate(reader, "revoked_at")
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				// On error, any rows read before the failure are still returned.
				SimpleFileLogger.LogError("Visitor consent could not be read.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return rows;
		}

		// Records a consent change. Revoking a consent stamps revoked_at too, but a row that
		// has always been opted out gets no revocation at all — there is nothing to revoke.
		public void SaveVisitorConsent(int personId, string channel, bool optedIn, string source, DateTime now)
		{
			// Invalid ids and blank channels are ignored silently.
			if (personId <= 0 || string.IsNullOrWhiteSpace(channel)) { return; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				DateTime? consentedAt = null;
				DateTime? revokedAt = null;
				// Only the timestamps are carried forward from the existing row. opted_in is
				// always taken from the argument.
				bool existed = false;

				using (MySqlCommand find = new MySqlCommand("SELECT opted_in, consented_at, revoked_at FROM visitor_consent WHERE person_id=@id AND channel=@channel", MelronorConnection))
				{
					find.Parameters.AddWithValue("@id", personId);
					find.Parameters.AddWithValue("@channel", channel);
					using (MySqlDataReader row = find.ExecuteReader())
					{
						if (row.Read())
						{
							existed = true;
							consentedAt = ReadDate(row, "consented_at");
							revokedAt = ReadDate(row, "revoked_at");
						}
					}
				}

				// Opting in keeps the first consent time and clears any revocation. Example:
				// consent on day 1, revoke on day 5, opt in again on day 9 gives consented_at of
				// day 1 and a null revoked_at.
				if (optedIn)
				{
					if (consentedAt == null) { consentedAt = now; }
					revokedAt = null;
				}
				else if (existed)
				{
					// Repeated opt-outs keep the first revocation time rather than moving it
					// forward.
					if (revokedAt == null) { revokedAt = now; }
				}

				// Upsert keyed on the table's unique key. When the row is new and opted out, both
				// timestamps are written as null. The consent source is overwritten on every save.
				using (MySqlCommand command = new MySqlCommand(
					"INSERT INTO visitor_consent (person_id, channel, opted_in, consented_at, consent_source, revoked_at) " +
					"VALUES (@id, @channel, @opt, @consented, @source, @revoked) " +
					"ON DUPLICATE KEY UPDATE opted_in=@opt, consented_at=@consented, consent_source=@source, revoked_at=@revoked", MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", personId);
					command.Parameters.AddWithValue("@channel", channel);
					command.Parameters.AddWithValue("@opt", optedIn ? 1 : 0);
					command.Parameters.AddWithValue("@consented", consentedAt.HasValue ? (object)consentedAt.Value : DBNull.Value);
					command.Parameters.AddWithValue("@source", source ?? string.Empty);
					command.Parameters.AddWithValue("@revoked", revokedAt.HasValue ? (object)revokedAt.Value : DBNull.Value);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Visitor consent could not be saved.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		// ----- Enrollments -------------------------------------------------------------

		public VisitorWelcomeEnrollment FindVisitorWelcomeEnrollment(string channel, string contactKey)
		{
			// A blank channel or contact key returns null without connecting.
			if (string.IsNullOrWhiteSpace(channel) || string.IsNullOrWhiteSpace(contactKey)) { return null; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

			try
			{
				// The LEFT JOIN keeps enrollments whose person is not in the people table; their
				// display name is then the single space from CONCAT. LIMIT 1 returns an arbitrary
				// match if duplicates exist.
				using (MySqlCommand command = new MySqlCommand(
					"SELECT e.*, CONCAT(IFNULL(p.FirstName,''), ' ', IFNULL(p.LastName,'')) AS display_name " +
					"FROM visitor_welcome_enrollments e LEFT JOIN people p ON p.PersonId = e.person_id " +
					"WHERE e.channel=@channel AND e.contact_key=@key LIMIT 1", MelronorConnection))
				{
					command.Parameters.AddWithValue("@channel", channel);
					command.Parameters.AddWithValue("@key", contactKey);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							// Returning from inside the using and try blocks still runs the
							// finally block, so the connection is closed.
							return ReadEnrollment(reader);
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome enrollment could not be read.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return null;
		}

		// Returns the new enrollment_id, or 0 when nothing was written.
		public int InsertVisitorWelcomeEnrollment(VisitorWelcomeEnrollment enrollment)
		{
			if (enrollment == null) { return 0; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return 0; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"INSERT INTO visitor_welcome_enrollments (person_id, channel, contact_key, status, stop_reason, next_step, next_send_at, visit_at, enrolled_at, last_sent_at, source, fail_count) " +
					"VALUES (@person, @channel, @key, @status, @reason, @step, @next, @visit, @enrolled, @last, @source, @fails)", MelronorConnection))
				{
					// BindEnrollment supplies all the named parameters used in the VALUES list.
					BindEnrollment(command, enrollment);
					command.ExecuteNonQuery();
					// MySqlConnector exposes the auto-increment id as a long. It is narrowed to
					// int here.
					return (int)command.LastInsertedId;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome enrollment could not be saved.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Reached only after an exception, because the success path returns inside the try
			// block.
			return 0;
		}

		public void UpdateVisitorWelcomeEnrollment(VisitorWelcomeEnrollment enrollment)
		{
			// Rows that have not been inserted yet (id 0 or less) cannot be updated, so the call
			// is ignored.
			if (enrollment == null || enrollment.EnrollmentId <= 0) { return; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				// Only the progress columns change. Person, channel, contact key, visit time,
				// enrolment time and source are fixed once a row is inserted.
				using (MySqlCommand command = new MySqlCommand(
					"UPDATE visitor_welcome_enrollments SET status=@status, stop_reason=@reason, next_step=@step, next_send_at=@next, last_sent_at=@last, fail_count=@fails WHERE enrollment_id=@id", MelronorConnection))
				{
					// A null status is written as "active", which makes the row eligible for the
					// due-list query.
					command.Parameters.AddWithValue("@status", enrollment.Status ?? "active");
					command.Parameters.AddWithValue("@reason", enrollment.StopReason ?? string.Empty);
					command.Parameters.AddWithValue("@step", enrollment.NextStep);
					command.Parameters.AddWithValue("@next", enrollment.NextSendAt.HasValue ? (object)enrollment.NextSendAt.Value : DBNull.Value);
					command.Parameters.AddWithValue("@last", enrollment.LastSentAt.HasValue ? (object)enrollment.LastSentAt.Value : DBNull.Value);
					command.Parameters.AddWithValue("@fails", enrollment.FailCount);
					command.Parameters.AddWithValue("@id", enrollment.EnrollmentId);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome enrollment could not be updated.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Returns every enrollment with no filter, newest first. The id is the tie-breaker for
		/// rows enrolled at the same time.
		/// </summary>
		public List<VisitorWelcomeEnrollment> ListVisitorWelcomeEnrollments()
		{
			List<VisitorWelcomeEnrollment> rows = new List<VisitorWelcomeEnrollment>();

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return rows; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"SELECT e.*, CONCAT(IFNULL(p.FirstName,''), ' ', IFNULL(p.LastName,'')) AS display_name " +
					"FROM visitor_welcome_enrollments e LEFT JOIN people p ON p.PersonId = e.person_id " +
					"ORDER BY e.enrolled_at DESC, e.enrollment_id DESC", MelronorConnection))
				{
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							rows.Add(ReadEnrollment(reader));
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Visitor welcome enrollments could not be listed.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return rows;
		}

		// Rows whose next step is due. Paused, stopped and finished rows are left out.
		public List<VisitorWelcomeEnrollment> ListDueVisitorWelcomeEnrollments(DateTime now)
		{
			// Filled by the query, then filtered in memory after the connection is closed.
			List<VisitorWelcomeEnrollment> rows = new List<VisitorWelcomeEnrollment>();

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return rows; }

			try
			{
				// A row is due only when it is active, has a scheduled time, and that time is at
				// or before the supplied moment. The oldest scheduled rows come first.
				using (MySqlCommand command = new MySqlCommand(
					"SELECT e.*, CONCAT(IFNULL(p.FirstName,''), ' ', IFNULL(p.LastName,'')) AS display_name " +
					"FROM visitor_welcome_enrollments e LEFT JOIN people p ON p.PersonId = e.person_id " +
					"WHERE e.status = 'active' AND e.next_send_at IS NOT NULL AND e.next_send_at <= @now ORDER BY e.next_send_at", MelronorConnection))
				{
					command.Parameters.AddWithValue("@now", now);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							rows.Add(ReadEnrollment(reader));
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Due visitor welcome messages could not be listed.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Deceased people are left out so no follow-up is sent to them.
			HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
			// Removes each row for which PersonStatus.IsActive reports false, given the deceased
			// id set. This also applies to rows returned after a query failure, which would be an
			// empty list.
			rows.RemoveAll(row => !PersonStatus.IsActive(row.PersonId, deceased));
			return rows;
		}

		public void InsertVisitorWelcomeSend(VisitorWelcomeSendRow row)
		{
			// A null row is ignored without connecting.
			if (row == null) { return; }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"INSERT INTO visitor_welcome_sends (enrollment_id, person_id, channel, step_number, template_version, rendered_subject, rendered_body, recipient, status, sent_at, provider_id, detail) " +
					"VALUES (@enrollment, @person, @channel, @step, @version, @subject, @body, @recipient, @status, @sent, @provider, @detail)", MelronorConnection))
				{
					command.Parameters.AddWithValue("@enrollment", row.EnrollmentId);
					command.Parameters.AddWithValue("@person", row.PersonId);
					command.Parameters.AddWithValue("@channel", row.Channel ?? string.Empty);
					command.Parameters.AddWithValue("@step", row.StepNumber);
					command.Parameters.AddWithValue("@version", row.TemplateVersion);
					command.Parameters.AddWithValue("@subject", row.RenderedSubject ?? string.Empty);
					command.Parameters.AddWithValue("@body", row.RenderedBody ?? string.Empty);
					command.Parameters.AddWithValue("@recipient", row.Recipient ?? string.Empty);
					command.Parameters.AddWithValue("@status", row.Status ?? string.Empty);
					// SentAt is written as given. It is not nullable here, unlike the timestamp
					// parameters elsewhere.
					command.Parameters.AddWithValue("@sent", row.SentAt);
					command.Parameters.AddWithValue("@provider", row.ProviderId ?? string.Empty);
					// The detail text passes through TrimDetail before it is stored.
					command.Parameters.AddWithValue("@detail", TrimDetail(row.Detail));
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor welcome send could not be logged.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		// personId of 0 returns the whole log, most recent first.
		public List<VisitorWelcomeSendRow> ListVisitorWelcomeSends(int personId)
		{
			// Any personId of 0 or less takes the unfiltered path.
			List<VisitorWelcomeSendRow> rows = new List<VisitorWelcomeSendRow>();

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return rows; }

			try
			{
				string sql =
					"SELECT s.*, CONCAT(IFNULL(p.FirstName,''), ' ', IFNULL(p.LastName,'')) AS display_name " +
					"FROM visitor_welcome_sends s LEFT JOIN people p ON p.PersonId = s.person_id ";
				// The WHERE clause and its parameter are added only together, so the SQL and its
				// parameters always match.
				if (personId > 0)
				{
					sql += "WHERE s.person_id=@person ";
				}
				// The 500-row cap applies to both the per-person view and the whole log.
				sql += "ORDER BY s.sent_at DESC, s.send_id DESC LIMIT 500";

				using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
				{
					if (personId > 0) { command.Parameters.AddWithValue("@person", personId); }
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							rows.Add(new VisitorWelcomeSendRow
							{
								SendId = ReadInt(reader, "send_id"),
								EnrollmentId = ReadInt(reader, "enrollment_id"),
								PersonId = ReadInt(reader, "person_id"),
								Channel = ReadString(reader, "channel"),
								StepNumber = ReadInt(reader, "step_number"),
								TemplateVersion = ReadInt(reader, "template_version"),
								RenderedSubject = ReadString(reader, "rendered_subject"),
								RenderedBody = ReadString(reader, "rendered_body"),
								Recipient = ReadString(reader, "recipient"),
								Status = ReadString(reader, "status"),
								SentAt = ReadDate(reader, "sent_at") ?? DateTime.MinValue,
								ProviderId = ReadString(reader, "provider_id"),
								Detail = ReadString(reader, "detail"),
								DisplayName = ReadString(reader, "display_name").Trim()
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The visitor welcome send log could not be read.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return rows;
		}

		// ----- Matching contacts to a Rock person --------------------------------------

		public int FindPersonIdByEmail(string email)
		{
			// Unlike most methods here, this one does not check the welcome schema and queries
			// only the people table. An empty normalised key returns 0 before connecting.
			string key = VisitorWelcomePolicy.EmailKey(email);
			if (key.Length == 0) { return 0; }
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return 0; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"SELECT PersonId FROM people WHERE LOWER(TRIM(Email)) = @email LIMIT 1", MelronorConnection))
				{
					command.Parameters.AddWithValue("@email", key);
					object value = command.ExecuteScalar();
					return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A person could not be found by email.", ex);
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public int FindPersonIdByPhone(string phone)
		{
			string key = VisitorWelcomePolicy.PhoneKey(phone);
			// Keys shorter than seven digits are rejected, so very short numbers never match
			// anyone.
			if (key.Length < 7) { return 0; }
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return 0; }

			try
			{
				// The people table stores numbers in whatever form was typed, so there is no
				// reliable way to compare them in SQL. Compare the trailing digits instead.
				string suffix = key.Length > 7 ? key.Substring(key.Length - 7) : key;
				using (MySqlCommand command = new MySqlCommand(
					"SELECT PersonId, CellPhone FROM people WHERE CellPhone IS NOT NULL AND CellPhone <> '' AND REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(CellPhone,'-',''),'(',''),')',''),' ',''),'+','') LIKE @suffix LIMIT 30", MelronorConnection))
				{
					command.Parameters.AddWithValue("@suffix", "%" + suffix);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// Each candidate is normalised with the same PhoneKey used on the
							// input. The first exact match wins, and the suffix only narrows the
							// candidates.
							if (VisitorWelcomePolicy.PhoneKey(ReadString(reader, "CellPhone")) == key)
							{
								return ReadInt(reader, "PersonId");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A person could not be found by phone.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Also reached when none of the up to 30 candidates matched exactly, or after an
			// error.
			return 0;
		}

		// Called when someone replies to a welcome email, so the campaign stops for them.
		public void StopVisitorWelcomeByEmail(string email, string reason)
		{
			string key = VisitorWelcomePolicy.EmailKey(email);
			if (key.Length == 0) { return; }
			// The email is normalised before being passed on, so the stop key matches the form
			// used by FindPersonIdByEmail.
			StopChannel("email", key, reason);
		}

		// ------ Follow-up recipients -------------------------------------------—

		// Who gets told when a visitor is followed up.
		public List<VisitorFollowUpRecipient> ListVisitorFollowUpRecipients()
		{
			// Pastors are listed first, then everyone else by display name.
			List<VisitorFollowUpRecipient> recipients = new List<VisitorFollowUpRecipient>();

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return recipients; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"SELECT * FROM visitor_followup_recipients ORDER BY is_pastor DESC, display_name", MelronorConnection))
				{
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							recipients.Add(new VisitorFollowUpRecipient
							{
								RecipientId = ReadInt(reader, "recipient_id"),
								DisplayName = ReadString(reader, "display_name"),
								Email = ReadString(reader, "email"),
								IsPastor = ReadBool(reader, "is_pastor", false)
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Follow-up recipients could not be read.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return recipients;
		}

		// Replaces the whole list rather than trying to diff it — it is a handful of rows,
		// and "save whatever is on screen" is the behaviour an admin screen should have.
		public void SaveVisitorFollowUpRecipients(IReadOnlyList<VisitorFollowUpRecipient> recipients)
		{
			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				// All rows are deleted before the new list is written. The steps are separate
				// statements with no transaction, so a failure partway through leaves only the
				// rows inserted so far.
				using (MySqlCommand clear = new MySqlCommand("DELETE FROM visitor_followup_recipients", MelronorConnection))
				{
					clear.ExecuteNonQuery();
				}

				// A null list therefore leaves the table empty, while the finally block still
				// closes the connection.
				if (recipients == null) { return; }

				foreach (VisitorFollowUpRecipient r in recipients)
				{
					// Entries with a blank email are dropped silently.
					if (string.IsNullOrWhiteSpace(r.Email)) { continue; }
					using (MySqlCommand command = new MySqlCommand(
						"INSERT INTO visitor_followup_recipients (display_name, email, is_pastor) VALUES (@name, @email, @pastor)", MelronorConnection))
					{
						// A blank display name falls back to the trimmed email.
						command.Parameters.AddWithValue("@name", string.IsNullOrWhiteSpace(r.DisplayName) ? r.Email.Trim() : r.DisplayName.Trim());
						command.Parameters.AddWithValue("@email", r.Email.Trim());
						command.Parameters.AddWithValue("@pastor", r.IsPastor ? 1 : 0);
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Follow-up recipients could not be saved.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		// ------ Follow-up queue ------------------------------------------------

		// Opens (or reopens) one person's follow-up. This is distinct from the welcome
		// email campaign above.
		//
		// Returns the follow-up id when a row was opened or reopened, otherwise 0, so the
		// caller can decide whether to send the new-follow-up notice.
		public int OpenVisitorFollowUp(int personId, string source, bool repeatVisits, DateTime now)
		{
			if (personId <= 0) { return 0; }

			// The source is trimmed and cut to 32 characters. For example, a 40-character source
			// keeps only its first 32.
			string cleanSource = string.IsNullOrWhiteSpace(source) ? string.Empty : source.Trim();
			if (cleanSource.Length > 32) { cleanSource = cleanSource.Substring(0, 32); }

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return 0; }

			try
			{
				// Whether to insert, reopen, merge or skip is decided against what is
				// already in the table for this person — see VisitorFollowUpPolicy.Decide.
				int existingId = 0;
				string existingStatus = string.Empty;
				using (MySqlCommand find = new MySqlCommand(
					"SELECT followup_id, status FROM visitor_followup WHERE person_id=@id LIMIT 1", MelronorConnection))
				{
					find.Parameters.AddWithValue("@id", personId);
					using (MySqlDataReader reader = find.ExecuteReader())
					{
						if (reader.Read())
						{
							// Only the first row found for the person is considered.
							existingId = ReadInt(reader, "followup_id");
							existingStatus = ReadString(reader, "status");
						}
					}
				}

				// The policy returns one of the strings skipped, merged or reopened; any other
				// value falls through to the insert below.
				string decision = VisitorFollowUpPolicy.Decide(existingId > 0, existingStatus, repeatVisits);

				if (decision == "skipped") { return 0; }

				// A merge only refreshes the source on the existing row. It returns 0 so the
				// caller sends no new-follow-up notice.
				if (decision == "merged")
				{
					using (MySqlCommand merge = new MySqlCommand(
						"UPDATE visitor_followup SET source=@source WHERE followup_id=@id", MelronorConnection))
					{
						merge.Parameters.AddWithValue("@source", cleanSource);
						merge.Parameters.AddWithValue("@id", existingId);
						merge.ExecuteNonQuery();
					}
					return 0;
				}

				if (decision == "reopened")
				{
					// Reopening clears the snooze, the call completion and the notice time. This
					// lets the caller notify again and call MarkVisitorFollowUpNotified afresh.
					using (MySqlCommand reopen = new MySqlCommand(
						"UPDATE visitor_followup SET status='open', source=@source, snooze_until=NULL, call_done_at=NULL, call_done_by='', notified_at=NULL WHERE followup_id=@id", MelronorConnection))
					{
						reopen.Parameters.AddWithValue("@source", cleanSource);
						reopen.Parameters.AddWithValue("@id", existingId);
						reopen.ExecuteNonQuery();
					}
					return existingId;
				}

				using (MySqlCommand command = new MySqlCommand(
					"INSERT INTO visitor_followup (person_id, status, created_at, source) VALUES (@id, 'open', @now, @source)", MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", personId);
					command.Parameters.AddWithValue("@now", now);
					command.Parameters.AddWithValue("@source", cleanSource);
					command.ExecuteNonQuery();
					// The new auto-increment id, narrowed to int, is what the caller then passes
					// to MarkVisitorFollowUpNotified.
					return (int)command.LastInsertedId;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor follow-up row could not be saved.", ex);
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Does not run the schema check, and assumes the follow-up table already exists from
		/// OpenVisitorFollowUp.
		/// </summary>
		public void MarkVisitorFollowUpNotified(int followUpId, DateTime now)
		{
			// Ids of 0 or less are ignored.
			if (followUpId <= 0) { return; }
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

			try
			{
				using (MySqlCommand command = new MySqlCommand(
					"UPDATE visitor_followup SET notified_at=@now WHERE followup_id=@id", MelronorConnection))
				{
					command.Parameters.AddWithValue("@now", now);
					command.Parameters.AddWithValue("@id", followUpId);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A visitor follow-up notice could not be marked.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		// includeDone pulls completed calls too, for reviewing what has already been handled.
		public List<VisitorFollowUpItem> ListVisitorFollowUps(bool includeDone)
		{
			List<VisitorFollowUpItem> rows = new List<VisitorFollowUpItem>();

			EnsureVisitorWelcomeSchema();
			if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return rows; }

			try
			{
				string sql =
					"SELECT f.*, p.FirstName, p.LastName, p.CellPhone, p.Email, " +
					"IFNULL((SELECT opted_in FROM visitor_consent WHERE person_id = f.person_id AND channel = 'call' LIMIT 1), 0) AS call_opt_in, " +
					"IFNULL((SELECT opted_in FROM visitor_consent WHERE person_id = f.person_id AND channel = 'sms' LIMIT 1), 0) AS text_opt_in, " +
					"IFNULL((SELECT opted_in FROM visitor_consent WHERE person_id = f.person_id AND channel = 'email' LIMIT 1), 0) AS email_opt_in, " +
					"IFNULL((SELECT comments FROM visitors WHERE person_id = f.person_id ORDER BY id DESC LIMIT 1), '') AS visitor_thoughts " +
					"FROM visitor_followup f LEFT JOIN people p ON p.PersonId = f.person_id ";
				// Keeps rows with no person id, and rows whose person still exists in people.
				// Follow-ups pointing at a removed person are dropped.
				string validPerson = " AND (f.person_id IS NULL OR f.person_id = 0 OR p.PersonId IS NOT NULL) ";
				if (!includeDone)
				{
					// The Replace call qualifies both status references, producing (f.status IS
					// NULL OR f.status <> 'call_done'). Rows with a null status therefore count as
					// not done.
					sql += "WHERE " + "(status IS NULL OR status <> 'call_done')".Replace("status", "f.status", StringComparison.Ordinal) + validPerson;
				}
				else
				{
					sql += "WHERE (f.person_id IS NULL OR f.person_id = 0 OR p.PersonId IS NOT NULL) ";
				}
				sql += "ORDER BY f.created_at DESC";

				using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
				{
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							rows.Add(ReadFollowUp(reader));
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Visitor follow-up rows could not be listed.", ex);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// A deceased visitor's queue entries are hidden (not deleted) so no call is
			// assigned to them.
			HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
			// Rows are removed by the same PersonStatus.IsActive test used for due enrollments,
			// after the connection has been closed.
			rows.RemoveAll(row => !PersonStatus.IsActive(row.PersonId, deceased));

			return rows;
		}
		#endregion
	}
}
