/*
 * Stores pledge drives (campaigns) and the pledges (commitments) made to them in two MySQL tables,
 * and reads them back as PledgeCampaignModel and PledgeCommitmentModel objects. Before opening its
 * own connection, each public read or save calls CreatePledgeTables, which connects and
 * disconnects on its own. Reads map rows through ReadCampaign, ReadCommitment and ReadString, and
 * writes fill parameters through BindCampaign and BindCommitment. A save inserts when the id is
 * zero or less and otherwise updates under a row_version check, so a stale copy is refused instead
 * of overwriting newer data. Query failures are logged and turned into an empty list, or into
 * false with a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace PrineZo
{
    public class PledgeDatabase : PrineZoDatabase
    {
        /// <summary>
        /// The single shared instance is created when the class is first used, and callers reach it
        /// through Instance.
        /// </summary>
        private static readonly PledgeDatabase _instance = new PledgeDatabase();

        public static PledgeDatabase Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// goal_amount may be NULL, meaning the drive has no goal. published and show_progress hold
        /// the 0 or 1 that BindCampaign writes, and row_version starts at 1, which SaveCampaign
        /// mirrors on insert.
        /// </summary>
        public const string CreateCampaignsSql = @"
            CREATE TABLE IF NOT EXISTS pledge_campaigns (
                campaign_id INT AUTO_INCREMENT PRIMARY KEY,
                campaign_name VARCHAR(200) NOT NULL,
                fund_id INT NOT NULL,
                goal_amount DECIMAL(12,2) NULL,
                start_date DATE NOT NULL,
                end_date DATE NOT NULL,
                published TINYINT NOT NULL DEFAULT 0,
                show_progress TINYINT NOT NULL DEFAULT 0,
                row_version INT NOT NULL DEFAULT 1,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL
            )";

        /// <summary>
        /// Deleting a campaign row also deletes its pledges through the cascading foreign key. The
        /// key's leading column, campaign_id, is the one ListCommitments filters on.
        /// </summary>
        public const string CreateCommitmentsSql = @"
            CREATE TABLE IF NOT EXISTS pledge_commitments (
                commitment_id INT AUTO_INCREMENT PRIMARY KEY,
                campaign_id INT NOT NULL,
                person_id INT NOT NULL,
                amount DECIMAL(12,2) NOT NULL,
                frequency VARCHAR(20) NOT NULL,
                starts_on DATE NOT NULL,
                status VARCHAR(20) NOT NULL,
                cancelled_at DATETIME NULL,
                row_version INT NOT NULL DEFAULT 1,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL,
                KEY ix_pledge_commitments_campaign (campaign_id, person_id, status),
                FOREIGN KEY (campaign_id) REFERENCES pledge_campaigns(campaign_id) ON DELETE CASCADE
            )";

        /// <summary>
        /// Campaigns are created before commitments because the commitments table's foreign key
        /// refers to pledge_campaigns. Both statements use IF NOT EXISTS, so running this on every
        /// call leaves existing tables and data untouched. Errors that reach here are only logged,
        /// and callers go on to open their own connection regardless.
        /// </summary>
        public void CreatePledgeTables()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                Ensure(CreateCampaignsSql);
                Ensure(CreateCommitmentsSql);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating pledge tables", ex);
            }
            finally
            {
                // The connection is released here, so callers run CreatePledgeTables before
                // opening their own connection, never while it is open.
                DisconnectFromMySqlDatabase();
            }
        }

        public List<PledgeCampaignModel> ListCampaigns()
        {
            CreatePledgeTables();
            var campaigns = new List<PledgeCampaignModel>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return campaigns;
            try
            {
                // The LEFT JOIN keeps campaigns whose fund_id has no row in offering_funds; their
                // fund_name comes back NULL and ReadString turns it into an empty string. Ordering
                // by start date, then name, then id gives a fixed order even when date and name
                // tie.
                using (var command = new MySqlCommand(@"
                    SELECT c.campaign_id, c.campaign_name, c.fund_id, f.Name AS fund_name, c.goal_amount,
                           c.start_date, c.end_date, c.published, c.show_progress, c.row_version
                    FROM pledge_campaigns c
                    LEFT JOIN offering_funds f ON f.FundId = c.fund_id
                    ORDER BY c.start_date, c.campaign_name, c.campaign_id;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) campaigns.Add(ReadCampaign(reader));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing pledge campaigns", ex);
                // Rows already read are discarded on failure, so callers get either the whole list
                // or an empty one and cannot tell an error from having no campaigns.
                campaigns.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return campaigns;
        }

        public List<PledgeCommitmentModel> ListCommitments(int campaignId)
        {
            var commitments = new List<PledgeCommitmentModel>();
            // An id of zero or less returns an empty list without touching the database, not even
            // to create tables.
            if (campaignId <= 0) return commitments;

            CreatePledgeTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return commitments;
            try
            {
                // person_name is built in SQL. With FirstName "Ann" and LastName NULL, CONCAT
                // gives "Ann " and TRIM leaves "Ann". A person_id with no people row gives " ",
                // which trims to an empty string. Rows sort by that name, then by commitment_id.
                using (var command = new MySqlCommand(@"
                    SELECT c.commitment_id, c.campaign_id, c.person_id,
                           TRIM(CONCAT(IFNULL(p.FirstName, ''), ' ', IFNULL(p.LastName, ''))) AS person_name,
                           c.amount, c.frequency, c.starts_on, c.status, c.cancelled_at, c.row_version
                    FROM pledge_commitments c
                    LEFT JOIN people p ON p.PersonId = c.person_id
                    WHERE c.campaign_id = @campaignId
                    ORDER BY person_name, c.commitment_id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@campaignId", campaignId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) commitments.Add(ReadCommitment(reader));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing pledges for campaign " + campaignId, ex);
                // As in ListCampaigns, rows read before the error are dropped.
                commitments.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return commitments;
        }

        public List<PledgeCommitmentModel> ListAllCommitments()
        {
            CreatePledgeTables();
            var commitments = new List<PledgeCommitmentModel>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return commitments;
            try
            {
                // The constant empty person_name column lets ReadCommitment, which always reads
                // person_name, work on this query too, so every PersonName in this result is
                // empty.
                using (var command = new MySqlCommand(@"
                    SELECT commitment_id, campaign_id, person_id, '' AS person_name,
                           amount, frequency, starts_on, status, cancelled_at, row_version
                    FROM pledge_commitments
                    ORDER BY campaign_id, person_id, commitment_id;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) commitments.Add(ReadCommitment(reader));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing pledges", ex);
                commitments.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return commitments;
        }

        public bool SaveCampaign(PledgeCampaignModel campaign, string actor, out string error)
        {
            error = string.Empty;
            // This check and the validation below return before CreatePledgeTables, so no
            // connection is opened on those paths.
            if (campaign == null) { error = "The drive could not be saved."; return false; }

            // PledgeRules.ValidateCampaign signals success with the exact string "Ok"; any other
            // text is handed to the caller as the error message.
            string validation = PledgeRules.ValidateCampaign(campaign);
            if (validation != "Ok") { error = validation; return false; }

            CreatePledgeTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { error = "The database connection is not available."; return false; }
            try
            {
                // An id of zero or less means a new drive, and any RowVersion on the model is
                // ignored on this path.
                if (campaign.CampaignId <= 0)
                {
                    using (var command = new MySqlCommand(@"
                        INSERT INTO pledge_campaigns
                            (campaign_name, fund_id, goal_amount, start_date, end_date, published, show_progress, changed_by_name, changed_at)
                        VALUES
                            (@name, @fundId, @goal, @startDate, @endDate, @published, @showProgress, @actor, NOW());",
                        MelronorConnection))
                    {
                        BindCampaign(command, campaign, actor);
                        command.ExecuteNonQuery();
                        // LastInsertedId is a long and is narrowed to int to match the INT
                        // AUTO_INCREMENT column. RowVersion 1 matches the column default, so the
                        // next update from this same model passes the version check.
                        campaign.CampaignId = (int)command.LastInsertedId;
                        campaign.RowVersion = 1;
                        return campaign.CampaignId > 0;
                    }
                }

                // The row changes only if its row_version still equals the one the model was read
                // with. For example, two users open a drive at version 3. The first save moves the
                // row and that model to 4. The second still sends 3, matches no row and gets the
                // "Someone else saved" message.
                using (var command = new MySqlCommand(@"
                    UPDATE pledge_campaigns
                    SET campaign_name = @name,
                        fund_id = @fundId,
                        goal_amount = @goal,
                        start_date = @startDate,
                        end_date = @endDate,
                        published = @published,
                        show_progress = @showProgress,
                        row_version = row_version + 1,
                        changed_by_name = @actor,
                        changed_at = NOW()
                    WHERE campaign_id = @campaignId AND row_version = @rowVersion;", MelronorConnection))
                {
                    BindCampaign(command, campaign, actor);
                    command.Parameters.AddWithValue("@campaignId", campaign.CampaignId);
                    command.Parameters.AddWithValue("@rowVersion", campaign.RowVersion);
                    int rows = command.ExecuteNonQuery();
                    // Zero rows also results when the campaign id does not exist, for instance
                    // after the drive was deleted, and the same message is shown then.
                    if (rows == 0) { error = "Someone else saved this drive. Open it again."; return false; }
                    // Keeps the model in step with row_version + 1 in SQL, so the same object can
                    // be saved again without reloading.
                    campaign.RowVersion += 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving pledge campaign", ex);
                error = "The drive could not be saved.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool SaveCommitment(PledgeCommitmentModel commitment, string actor, out string error)
        {
            error = string.Empty;
            // A pledge needs a campaign id above zero. The foreign key makes an insert for an
            // unknown campaign fail, which ends in the catch below.
            if (commitment == null || commitment.CampaignId <= 0)
            {
                error = "The pledge could not be saved.";
                return false;
            }

            // Validation still runs, but its result is ignored when Status is exactly "Cancelled"
            // (ordinal, case-sensitive). This lets a pledge be cancelled even if its person,
            // amount or frequency would not pass. Any other status must validate as "Ok".
            string validation = PledgeRules.ValidatePledge(commitment.PersonId, commitment.Amount, commitment.Frequency);
            if (!string.Equals(commitment.Status, "Cancelled", StringComparison.Ordinal) && validation != "Ok")
            {
                error = validation;
                return false;
            }

            CreatePledgeTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { error = "The database connection is not available."; return false; }
            try
            {
                if (commitment.CommitmentId <= 0)
                {
                    using (var command = new MySqlCommand(@"
                        INSERT INTO pledge_commitments
                            (campaign_id, person_id, amount, frequency, starts_on, status, cancelled_at, changed_by_name, changed_at)
                        VALUES
                            (@campaignId, @personId, @amount, @frequency, @startsOn, @status, @cancelledAt, @actor, NOW());",
                        MelronorConnection))
                    {
                        BindCommitment(command, commitment, actor);
                        command.ExecuteNonQuery();
                        // Id and version are handled as for a new drive in SaveCampaign.
                        commitment.CommitmentId = (int)command.LastInsertedId;
                        commitment.RowVersion = 1;
                        return commitment.CommitmentId > 0;
                    }
                }

                // campaign_id and person_id are only matched, never set, so an update cannot move
                // a pledge to another drive or person. A model whose CampaignId or PersonId
                // differs from the stored row updates nothing and gets the concurrency message.
                using (var command = new MySqlCommand(@"
                    UPDATE pledge_commitments
                    SET amount = @amount,
                        frequency = @frequency,
                        starts_on = @startsOn,
                        status = @status,
                        cancelled_at = @cancelledAt,
                        row_version = row_version + 1,
                        changed_by_name = @actor,
                        changed_at = NOW()
                    WHERE commitment_id = @commitmentId
                      AND campaign_id = @campaignId
                      AND person_id = @personId
                      AND row_version = @rowVersion;", MelronorConnection))
                {
                    BindCommitment(command, commitment, actor);
                    command.Parameters.AddWithValue("@commitmentId", commitment.CommitmentId);
                    command.Parameters.AddWithValue("@rowVersion", commitment.RowVersion);
                    int rows = command.ExecuteNonQuery();
                    if (rows == 0) { error = "Someone else saved this pledge. Open the drive again."; return false; }
                    commitment.RowVersion += 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving pledge", ex);
                error = "The pledge could not be saved.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private static void BindCampaign(MySqlCommand command, PledgeCampaignModel campaign, string actor)
        {
            // Name is trimmed before storing. A null Name throws here, inside SaveCampaign's try,
            // and ends as the generic save error.
            command.Parameters.AddWithValue("@name", campaign.Name.Trim());
            command.Parameters.AddWithValue("@fundId", campaign.FundId);
            command.Parameters.AddWithValue("@goal", campaign.GoalAmount.HasValue ? (object)campaign.GoalAmount.Value : DBNull.Value);
            // .Date drops any time of day for the DATE columns. Published and ShowProgress are
            // then written as 1 or 0 for the TINYINT columns.
            command.Parameters.AddWithValue("@startDate", campaign.StartDate.Date);
            command.Parameters.AddWithValue("@endDate", campaign.EndDate.Date);
            command.Parameters.AddWithValue("@published", campaign.Published ? 1 : 0);
            command.Parameters.AddWithValue("@showProgress", campaign.ShowProgress ? 1 : 0);
            // changed_by_name is NOT NULL. A missing or blank actor is recorded as "LorleVel".
            command.Parameters.AddWithValue("@actor", string.IsNullOrWhiteSpace(actor) ? "LorleVel" : actor.Trim());
        }

        private static void BindCommitment(MySqlCommand command, PledgeCommitmentModel commitment, string actor)
        {
            // The insert uses all of these parameters. The update sets only amount through
            // cancelled_at, and uses @campaignId and @personId in its WHERE clause.
            command.Parameters.AddWithValue("@campaignId", commitment.CampaignId);
            command.Parameters.AddWithValue("@personId", commitment.PersonId);
            command.Parameters.AddWithValue("@amount", commitment.Amount);
            command.Parameters.AddWithValue("@frequency", commitment.Frequency);
            command.Parameters.AddWithValue("@startsOn", commitment.StartsOn.Date);
            command.Parameters.AddWithValue("@status", commitment.Status);
            // A null CancelledAt is written as SQL NULL. Nothing here derives it from Status, so
            // the caller sets both together.
            command.Parameters.AddWithValue("@cancelledAt", commitment.CancelledAt.HasValue ? (object)commitment.CancelledAt.Value : DBNull.Value);
            // Same blank-actor fallback as BindCampaign.
            command.Parameters.AddWithValue("@actor", string.IsNullOrWhiteSpace(actor) ? "LorleVel" : actor.Trim());
        }

        private static PledgeCampaignModel ReadCampaign(MySqlDataReader reader)
        {
            // goal_amount keeps its NULL as a null decimal, while the text columns become empty
            // strings through ReadString. published and show_progress become true for any non-zero
            // stored value.
            decimal? goal = reader.IsDBNull(reader.GetOrdinal("goal_amount")) ? (decimal?)null : reader.GetDecimal("goal_amount");
            return new PledgeCampaignModel
            {
                CampaignId = reader.GetInt32("campaign_id"),
                Name = ReadString(reader, "campaign_name"),
                FundId = reader.GetInt32("fund_id"),
                FundName = ReadString(reader, "fund_name"),
                GoalAmount = goal,
                StartDate = reader.GetDateTime("start_date"),
                EndDate = reader.GetDateTime("end_date"),
                Published = reader.GetInt32("published") != 0,
                ShowProgress = reader.GetInt32("show_progress") != 0,
                RowVersion = reader.GetInt32("row_version")
            };
        }

        private static PledgeCommitmentModel ReadCommitment(MySqlDataReader reader)
        {
            // The ordinal is looked up once and reused for both the NULL test and the read.
            int cancelledOrdinal = reader.GetOrdinal("cancelled_at");
            return new PledgeCommitmentModel
            {
                CommitmentId = reader.GetInt32("commitment_id"),
                CampaignId = reader.GetInt32("campaign_id"),
                PersonId = reader.GetInt32("person_id"),
                PersonName = ReadString(reader, "person_name"),
                Amount = reader.GetDecimal("amount"),
                Frequency = ReadString(reader, "frequency"),
                StartsOn = reader.GetDateTime("starts_on"),
                Status = ReadString(reader, "status"),
                CancelledAt = reader.IsDBNull(cancelledOrdinal) ? (DateTime?)null : reader.GetDateTime(cancelledOrdinal),
                RowVersion = reader.GetInt32("row_version")
            };
        }

        private static string ReadString(MySqlDataReader reader, string column)
        {
            // A NULL becomes an empty string, so model strings filled through here are never null.
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        private void Ensure(string sql)
        {
            // Both table statements in one CreatePledgeTables call share this connection, and
            // CloseActiveReader is called on it before each new command is built.
            CloseActiveReader(MelronorConnection);
            using (var command = new MySqlCommand(sql, MelronorConnection))
            {
                // The DDL runs through the base class's TryEnsureTable rather than by executing
                // the command directly here.
                TryEnsureTable(command);
            }
        }
    }
}
