using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Where the expense list lives and how it is kept.
    ///
    /// A request is the header, its account split lines, and its receipts are the detail. The split is the
    /// point of the screen: one check or one bill has to put its money against more than one account.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>The person stays, the words are kept too.</b> A request is tied to the person it is paid to
    /// (<c>PersonId</c>), with SET NULL if the person is removed, so the link can fall away without the
    /// request going with it. The name and the date written at the time are always stored.
    /// </para>
    /// </remarks>
    public class ExpensesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// A request that is waiting for a reviewer.
        /// </summary>
        public const string StatusRequested = "Requested";

        /// <summary>Approved. A request in this state cannot be changed, deleted or sent back.</summary>
        public const string StatusApproved = "Approved";

        /// <summary>
        /// Sent back for amendment. The person who submitted it may change it and resubmit, at which
        /// point it returns to <see cref="StatusRequested"/>.
        /// </summary>
        public const string StatusSentBack = "SentBack";

        /// <summary>
        /// The shared instance.
        /// </summary>
        private static ExpensesDatabase _instance;

        /// <summary>
        /// The word the person using the app sees for a stored status. The stored word is English and
        /// stays English because it is the key the rest of the database and this file compare against, so
        /// only what is drawn is translated.
        /// </summary>
        public static string DescribeStatus(string status)
        {
            if (status == StatusApproved) return Strings.Gen_Pdf_StatusApproved;
            if (status == StatusSentBack) return Strings.Gen_Pdf_StatusSentBack;
            if (status == StatusRequested) return Strings.Gen_Pdf_StatusRequested;
            // An unknown word is shown as stored, and null as an empty string.
            return status ?? string.Empty;
        }

        /// <summary>
        /// The accounts a request's lines were charged to, written as names, for line summaries.
        /// A request charged to one account reads as that account.
        /// </summary>
        /// <remarks>
        /// The lines are kept with the name their account carried at the time, so a summary taken from
        /// them still names the account that was chosen even after the account has been renamed or
        /// retired.
        /// </remarks>
        public static string DescribeAccounts(IReadOnlyList<ExpenseLine> lines)
        {
            if (lines == null || lines.Count == 0) return string.Empty;
            // One line shows the bare name with no amount, since its amount is the request's own
            // total.
            if (lines.Count == 1) return lines[0].AccountName ?? string.Empty;

            List<string> parts = new List<string>();
            foreach (ExpenseLine line in lines)
            {
                // Amounts use the current culture's currency format. Lines "Travel" 40 and "Meals"
                // 12.5 read "Travel $40.00, Meals $12.50" under en-US.
                parts.Add((line.AccountName ?? string.Empty) + " " + line.Amount.ToString("C2", CultureInfo.CurrentCulture));
            }
            return string.Join(", ", parts);
        }
        public static ExpensesDatabase Instance
        {
            get
            {
                if (_instance == null) _instance = new ExpensesDatabase();
                return _instance;
            }
        }

        /// <summary>
        /// The file name part of a receipt path, or the trimmed path itself when no name can be taken from it.
        /// </summary>
        public static string ReceiptFileName(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            string clean = path.Trim();
            try
            {
                string fileName = System.IO.Path.GetFileName(clean);
                // A path that ends in a separator has no file name part, so the trimmed path is
                // shown whole.
                return string.IsNullOrEmpty(fileName) ? clean : fileName;
            }
            catch (System.ArgumentException)
            {
                // Where GetFileName throws for characters it rejects, the trimmed path is shown
                // instead.
                return clean;
            }
        }

        // ------------------------------------------------------------------------------------------
        // Schema
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// Create the expense tables if they do not exist, then add their foreign keys.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <b>The header is built before the lines and the receipts</b>, so when MySQL reads the foreign
        /// keys below it has something to read them against.
        /// </para>
        ///
        /// <para>
        /// <b>The foreign keys are added by <see cref="EnsureForeignKey"/></b> only while they are
        /// missing, checked against <c>information_schema.TABLE_CONSTRAINTS</c>. Naming them with
        /// <c>CONSTRAINT</c> is what lets the next load see them.
        /// </para>
        /// </remarks>
        public void EnsureSchema()
        {
            // Without a connection nothing is created and nothing is logged. A later call tries
            // again.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                CloseActiveReader(MelronorConnection);
                // CREATE TABLE IF NOT EXISTS leaves an existing table as it is. A column added to
                // one of these statements never reaches a database where the table already exists.
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS expense_accounts (
                        AccountId INT NOT NULL AUTO_INCREMENT,
                        Name VARCHAR(100) CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci NOT NULL,
                        IsActive TINYINT(1) NOT NULL DEFAULT 1,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        UpdatedAt DATETIME NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
                        PRIMARY KEY (AccountId),
                        UNIQUE KEY uq_expense_accounts_name (Name)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;",
                    MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                CloseActiveReader(MelronorConnection);
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS expense_requests (
                        RequestId INT NOT NULL AUTO_INCREMENT,
                        PersonId INT NULL,
                        PayeeName VARCHAR(200) NOT NULL,
                        RequestDate DATE NOT NULL,
                        Amount DECIMAL(12,2) NOT NULL,
                        Purpose VARCHAR(500) NOT NULL,
                        Status VARCHAR(20) NOT NULL,
                        Reference VARCHAR(80) NULL,
                        SubmittedAt DATETIME NOT NULL,
                        CreatedByUserId INT NULL,
                        ReviewedAt DATETIME NULL,
                        ReviewedByUserId INT NULL,
                        PRIMARY KEY (RequestId),
                        KEY ix_expense_requests_date (RequestDate),
                        KEY ix_expense_requests_user (CreatedByUserId),
                        KEY ix_expense_requests_person (PersonId)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                CloseActiveReader(MelronorConnection);
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS expense_request_lines (
                        LineId INT NOT NULL AUTO_INCREMENT,
                        RequestId INT NOT NULL,
                        AccountId INT NOT NULL,
                        AccountName VARCHAR(100) NOT NULL,
                        Amount DECIMAL(12,2) NOT NULL,
                        Note VARCHAR(500) NULL,
                        SortOrder INT NOT NULL DEFAULT 1,
                        PRIMARY KEY (LineId),
                        KEY ix_expense_request_lines_request (RequestId),
                        KEY ix_expense_request_lines_account (AccountId)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                CloseActiveReader(MelronorConnection);
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS expense_request_receipts (
                        ReceiptId INT NOT NULL AUTO_INCREMENT,
                        RequestId INT NOT NULL,
                        FilePath VARCHAR(500) NOT NULL,
                        PRIMARY KEY (ReceiptId),
                        KEY ix_expense_request_receipts_request (RequestId)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // The tables the foreign keys point at already exist, which is why this runs after the
                // creates. The request to its person is ON DELETE SET NULL; the child tables follow the
                // header with CASCADE, because a request that loses its lines or its receipts cannot be
                // what was submitted.
                EnsureForeignKey(
                    "expense_requests",
                    "fk_expense_requests_person",
                    "ALTER TABLE expense_requests ADD CONSTRAINT fk_expense_requests_person FOREIGN KEY (PersonId) REFERENCES people (PersonId) ON DELETE SET NULL;");
                EnsureForeignKey(
                    "expense_request_lines",
                    "fk_expense_lines_request",
                    "ALTER TABLE expense_request_lines ADD CONSTRAINT fk_expense_lines_request FOREIGN KEY (RequestId) REFERENCES expense_requests (RequestId) ON DELETE CASCADE;");
                // This key has no ON DELETE, so MySQL refuses to delete an account that any line
                // still names. That is why accounts are retired rather than removed.
                EnsureForeignKey(
                    "expense_request_lines",
                    "fk_expense_lines_account",
                    "ALTER TABLE expense_request_lines ADD CONSTRAINT fk_expense_lines_account FOREIGN KEY (AccountId) REFERENCES expense_accounts (AccountId);");
                EnsureForeignKey(
                    "expense_request_receipts",
                    "fk_expense_receipts_request",
                    "ALTER TABLE expense_request_receipts ADD CONSTRAINT fk_expense_receipts_request FOREIGN KEY (RequestId) REFERENCES expense_requests (RequestId) ON DELETE CASCADE;");
            }
            catch (System.Exception ex)
            {
                // Reached only by an exception that escapes the steps above. It is logged, and
                // finally still closes the connection.
                SimpleFileLogger.LogError("Error creating expense tables", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------------------------------------------------------------------------------
        // Accounts
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// The accounts in name order, optionally only the active ones.
        /// </summary>
        public List<ExpenseAccount> GetAccounts(bool activeOnly)
        {
            // The list is returned empty, never null, when the connection or the query fails. A
            // caller cannot tell a failure from having no accounts.
            List<ExpenseAccount> accounts = new List<ExpenseAccount>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return accounts;

            try
            {
                string sql = activeOnly
                    ? "SELECT AccountId, Name, IsActive FROM expense_accounts WHERE IsActive = 1 ORDER BY Name, AccountId;"
                    : "SELECT AccountId, Name, IsActive FROM expense_accounts ORDER BY Name, AccountId;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        accounts.Add(new ExpenseAccount
                        {
                            AccountId = reader.GetInt32("AccountId"),
                            Name = ReadString(reader, "Name"),
                            IsActive = ReadBool(reader, "IsActive")
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error loading expense accounts", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return accounts;
        }

        /// <summary>
        /// Insert a new account, or rename an existing one, and keep the original identity.
        /// </summary>
        /// <returns>The account's id, or <c>0</c> with <paramref name="error"/> set.</returns>
        public int SaveAccount(int accountId, string name, bool isActive, out string error)
        {
            error = string.Empty;

            // The name is trimmed and cut to the column's 100 characters: a 120-character name is
            // saved as its first 100. A name that is only whitespace counts as empty.
            string cleanName = TrimToLength(name, 100);
            if (cleanName.Length == 0)
            {
                error = "Enter an account name.";
                return 0;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return 0;
            }

            try
            {
                // Any id of zero or less inserts a new row. A positive id must already exist.
                if (accountId <= 0)
                {
                    using (MySqlCommand insert = new MySqlCommand(
                        "INSERT INTO expense_accounts (Name, IsActive) VALUES (@name, @isActive);",
                        MelronorConnection))
                    {
                        insert.Parameters.AddWithValue("@name", cleanName);
                        insert.Parameters.AddWithValue("@isActive", isActive ? 1 : 0);
                        insert.ExecuteNonQuery();
                        // LastInsertedId is the AUTO_INCREMENT value given to this insert.
                        return (int)insert.LastInsertedId;
                    }
                }

                using (MySqlCommand update = new MySqlCommand(
                    "UPDATE expense_accounts SET Name = @name, IsActive = @isActive WHERE AccountId = @accountId;",
                    MelronorConnection))
                {
                    update.Parameters.AddWithValue("@name", cleanName);
                    update.Parameters.AddWithValue("@isActive", isActive ? 1 : 0);
                    update.Parameters.AddWithValue("@accountId", accountId);

                    int rows = update.ExecuteNonQuery();
                    if (rows == 0)
                    {
                        error = "That account was not found.";
                        return 0;
                    }
                }

                return accountId;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                // An account with that name already exists; the unique key reports it.
                error = "An account with that name already exists.";
                // The key's collation, utf8mb4_unicode_ci, ignores case. Renaming to "travel"
                // while "Travel" exists lands here too.
                return 0;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error saving expense account", ex);
                error = "The account could not be saved.";
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Take an account off the list by marking it inactive, so lines already charged to it keep it.
        /// </summary>
        public bool RetireAccount(int accountId, out string error)
        {
            error = string.Empty;
            if (accountId <= 0)
            {
                error = "Select an account first.";
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return false;
            }

            try
            {
                // Retiring only clears IsActive, so lines already charged to the account keep
                // pointing at it.
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE expense_accounts SET IsActive = 0 WHERE AccountId = @accountId;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@accountId", accountId);
                    int rows = command.ExecuteNonQuery();
                    if (rows == 0)
                    {
                        error = "That account was not found.";
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error retiring expense account " + accountId, ex);
                error = "The account could not be retired.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------------------------------------------------------------------------------
        // Requests
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// The requests a period and an optional account fall on, with their lines and receipts.
        ///
        /// <para>
        /// <b>Three statements.</b> The headers come back first, then the lines and the receipts are
        /// attached to them.
        /// </para>
        /// </summary>
        /// <param name="accountId">
        /// Left out, or out of range, every request is returned. When it is given, only requests that
        /// have a line charged to it come back.
        /// </param>
        public List<ExpenseRequest> GetRequests(
            System.DateTime start,
            System.DateTime end,
            System.Nullable<int> accountId,
            System.Nullable<int> onlyCreatedByUserId)
        {
            List<ExpenseRequest> requests = new List<ExpenseRequest>();

            System.DateTime from = start.Date;
            System.DateTime to = end.Date;
            // Both ends are taken as dates and both are inclusive: a start of 1 March 15:00 and an
            // end of 31 March 09:00 cover every request dated 1 to 31 March. An end before the
            // start returns an empty list without touching the database.
            if (to < from) return requests;

            // A user filter of zero or less returns nothing, while an account filter of zero or
            // less widens to every request. A bad user id is never read as everyone.
            if (onlyCreatedByUserId.HasValue && onlyCreatedByUserId.Value <= 0) return requests;
            if (accountId.HasValue && accountId.Value <= 0) accountId = null;

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return requests;
            }

            try
            {
                StringBuilder filter = new StringBuilder("r.RequestDate >= @start AND r.RequestDate <= @end");
                if (onlyCreatedByUserId.HasValue) filter.Append(" AND r.CreatedByUserId = @userId");
                // When an account is given, a request matches if any one of its lines is charged
                // there. The lines and receipts queries below reuse this same filter through their
                // join, so a matched request comes back with all of its lines, not only the ones
                // on that account.
                if (accountId.HasValue) filter.Append(" AND EXISTS (SELECT 1 FROM expense_request_lines filterLine WHERE filterLine.RequestId = r.RequestId AND filterLine.AccountId = @accountId)");

                string headerSql = @"
                    SELECT r.RequestId, r.PersonId, r.PayeeName, r.RequestDate, r.Amount, r.Purpose, r.Status,
                           r.Reference, r.SubmittedAt, r.CreatedByUserId, r.ReviewedAt, r.ReviewedByUserId
                    FROM expense_requests r
                    WHERE " + filter + @"
                    ORDER BY r.RequestDate, r.RequestId;";

                // Maps each RequestId to its position in requests, so lines and receipts attach in
                // a single pass.
                Dictionary<int, int> indexById = new Dictionary<int, int>();
                using (MySqlCommand command = new MySqlCommand(headerSql, MelronorConnection))
                {
                    BindRequestFilter(command, from, to, accountId, onlyCreatedByUserId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ExpenseRequest request = ReadRequest(reader);
                            indexById[request.RequestId] = requests.Count;
                            requests.Add(request);
                        }
                    }
                }

                // With no headers the other two statements are skipped. The connection is still
                // closed in finally.
                if (requests.Count == 0) return requests;

                // The lines and receipts are chosen with the header's own filter joined in, rather
                // than by a list of ids, so all three statements pick the same set of requests. A
                // row whose request is not in indexById is skipped.
                string linesSql = @"
                    SELECT l.LineId, l.RequestId, l.AccountId, l.AccountName, l.Amount, l.Note
                    FROM expense_request_lines l
                    INNER JOIN expense_requests r ON r.RequestId = l.RequestId
                    WHERE " + filter + @"
                    ORDER BY l.RequestId, l.SortOrder, l.LineId;";

                using (MySqlCommand command = new MySqlCommand(linesSql, MelronorConnection))
                {
                    BindRequestFilter(command, from, to, accountId, onlyCreatedByUserId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int requestId = reader.GetInt32("RequestId");
                            int index;
                            if (!indexById.TryGetValue(requestId, out index)) continue;

                            requests[index].Lines.Add(new ExpenseLine
                            {
                                LineId = reader.GetInt32("LineId"),
                                RequestId = requestId,
                                AccountId = reader.GetInt32("AccountId"),
                                AccountName = ReadString(reader, "AccountName"),
                                Amount = reader.GetDecimal(reader.GetOrdinal("Amount")),
                                Note = ReadString(reader, "Note")
                            });
                        }
                    }
                }

                string receiptSql = @"
                    SELECT p.RequestId, p.FilePath
                    FROM expense_request_receipts p
                    INNER JOIN expense_requests r ON r.RequestId = p.RequestId
                    WHERE " + filter + @"
                    ORDER BY p.RequestId, p.ReceiptId;";

                using (MySqlCommand command = new MySqlCommand(receiptSql, MelronorConnection))
                {
                    BindRequestFilter(command, from, to, accountId, onlyCreatedByUserId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int requestId = reader.GetInt32("RequestId");
                            int index;
                            if (!indexById.TryGetValue(requestId, out index)) continue;

                            requests[index].ReceiptPaths.Add(ReadString(reader, "FilePath"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error loading expense requests", ex);
                // Cleared on any failure, so a caller never gets headers whose lines or receipts
                // only partly loaded.
                requests.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return requests;
        }

        private static void BindRequestFilter(
            MySqlCommand command,
            System.DateTime start,
            System.DateTime end,
            System.Nullable<int> accountId,
            System.Nullable<int> onlyCreatedByUserId)
        {
            // Bound as Date so RequestDate is compared by day, with any time part dropped.
            command.Parameters.Add("@start", MySqlDbType.Date).Value = start.Date;
            command.Parameters.Add("@end", MySqlDbType.Date).Value = end.Date;
            // Bound only when set, matching the filter text, which names @userId and @accountId
            // only in that case. Each of the three commands needs its own binding.
            if (onlyCreatedByUserId.HasValue) command.Parameters.AddWithValue("@userId", onlyCreatedByUserId.Value);
            if (accountId.HasValue) command.Parameters.AddWithValue("@accountId", accountId.Value);
        }

        /// <summary>
        /// Lines and receipts start empty here. GetRequests fills them afterwards.
        /// </summary>
        private static ExpenseRequest ReadRequest(MySqlDataReader reader)
        {
            return new ExpenseRequest
            {
                RequestId = reader.GetInt32("RequestId"),
                PersonId = ReadNullableInt(reader, "PersonId"),
                PayeeName = ReadString(reader, "PayeeName"),
                RequestDate = reader.GetDateTime("RequestDate"),
                Amount = reader.GetDecimal(reader.GetOrdinal("Amount")),
                Purpose = ReadString(reader, "Purpose"),
                Status = ReadString(reader, "Status"),
                Reference = ReadString(reader, "Reference"),
                SubmittedAt = reader.GetDateTime("SubmittedAt"),
                CreatedByUserId = ReadNullableInt(reader, "CreatedByUserId"),
                ReviewedAt = ReadNullableDate(reader, "ReviewedAt"),
                ReviewedByUserId = ReadNullableInt(reader, "ReviewedByUserId"),
                Lines = new List<ExpenseLine>(),
                ReceiptPaths = new List<string>()
            };
        }

        /// <summary>
        /// Save a request, its account split, and its receipts in one transaction.
        ///
        /// <b>A request whose lines do not add up to its total is not saved, and this is the only place
        /// that says so.</b> The header carries no sum for a CHECK constraint or a generated column to
        /// police, so this rule is the thing that keeps the split honest.
        /// </summary>
        /// <returns>The request's id, or <c>0</c> with <paramref name="error"/> set.</returns>
        public int SaveRequest(
            int requestId,
            int personId,
            string payeeName,
            System.DateTime requestDate,
            decimal amount,
            string purpose,
            IReadOnlyList<ExpenseLineWrite> lines,
            IReadOnlyList<string> receiptPaths,
            int actingUserId,
            out string error)
        {
            error = string.Empty;

            if (actingUserId <= 0)
            {
                error = "Sign in before submitting a request.";
                return 0;
            }
            // The column allows NULL, but a new or changed request must name a person. NULL only
            // arises when the person is removed later.
            if (personId <= 0)
            {
                error = "Choose the person to reimburse.";
                return 0;
            }

            string cleanPayee = TrimToLength(payeeName, 200);
            if (cleanPayee.Length == 0)
            {
                error = "Choose the person to reimburse.";
                return 0;
            }
            string cleanPurpose = TrimToLength(purpose, 500);
            if (cleanPurpose.Length == 0)
            {
                error = "Enter what the expense was for.";
                return 0;
            }

            // Rounded half away from zero before the lines are compared with it, so 12.345 is
            // stored and checked as 12.35, not 12.34. The same rule rounds each line.
            amount = decimal.Round(amount, 2, System.MidpointRounding.AwayFromZero);
            List<ExpenseLineWrite> cleanLines;
            if (!TryNormalizeLines(lines, amount, out cleanLines, out error)) return 0;

            List<string> cleanReceipts;
            if (!TryNormalizeReceipts(receiptPaths, out cleanReceipts, out error)) return 0;

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return 0;
            }

            try
            {
                // Runs once the connection is open but before the transaction begins, and refuses
                // any line whose AccountId is not a row in expense_accounts.
                if (!AccountsExist(cleanLines, out error)) return 0;

                // Every return before Commit leaves this block with the transaction uncommitted,
                // and disposing it rolls back, so a refused edit changes nothing.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    if (requestId <= 0)
                    {
                        using (MySqlCommand insert = new MySqlCommand(@"
                        INSERT INTO expense_requests
                            (PersonId, PayeeName, RequestDate, Amount, Purpose, Status, SubmittedAt, CreatedByUserId)
                        VALUES
                            (@personId, @payeeName, @requestDate, @amount, @purpose, @status, @submittedAt, @userId);",
                            MelronorConnection, transaction))
                        {
                            insert.Parameters.AddWithValue("@personId", personId);
                            insert.Parameters.AddWithValue("@payeeName", cleanPayee);
                            insert.Parameters.Add("@requestDate", MySqlDbType.Date).Value = requestDate.Date;
                            insert.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                            insert.Parameters.AddWithValue("@purpose", cleanPurpose);
                            insert.Parameters.AddWithValue("@status", StatusRequested);
                            // Set once, on insert, from the local clock of the machine running the
                            // app.
                            insert.Parameters.Add("@submittedAt", MySqlDbType.DateTime).Value = System.DateTime.Now;
                            insert.Parameters.AddWithValue("@userId", actingUserId);
                            insert.ExecuteNonQuery();
                            requestId = (int)insert.LastInsertedId;
                        }
                    }
                    else
                    {
                        string existingStatus = string.Empty;
                        System.Nullable<int> owner = null;
                        using (MySqlCommand read = new MySqlCommand(
                            "SELECT Status, CreatedByUserId FROM expense_requests WHERE RequestId = @requestId;",
                            MelronorConnection, transaction))
                        {
                            read.Parameters.AddWithValue("@requestId", requestId);
                            using (MySqlDataReader reader = read.ExecuteReader())
                            {
                                if (!reader.Read())
                                {
                                    error = "That request was not found.";
                                    return 0;
                                }
                                existingStatus = ReadString(reader, "Status");
                                owner = ReadNullableInt(reader, "CreatedByUserId");
                            }
                        }

                        // Approved is tested first only so it gets its own message. Any status
                        // other than requested or sent back is refused next, so a row holding an
                        // unknown status word cannot be edited either.
                        if (existingStatus == StatusApproved)
                        {
                            error = "Approved requests stay and cannot be changed.";
                            return 0;
                        }
                        if (existingStatus != StatusRequested && existingStatus != StatusSentBack)
                        {
                            error = "That request cannot be changed.";
                            return 0;
                        }
                        // Only the person who submitted the request may change it; saving it again
                        // returns it to requested and clears the earlier review.
                        if (owner != actingUserId)
                        {
                            // A request with no CreatedByUserId compares unequal to every user id,
                            // so no one can change it here.
                            error = "You can only change a request you submitted.";
                            return 0;
                        }

                        // SubmittedAt is not in this SET, so it keeps the first submission time
                        // through every resubmission.
                        using (MySqlCommand update = new MySqlCommand(@"
                        UPDATE expense_requests
                        SET PersonId = @personId,
                            PayeeName = @payeeName,
                            RequestDate = @requestDate,
                            Amount = @amount,
                            Purpose = @purpose,
                            Status = @status,
                            ReviewedAt = NULL,
                            ReviewedByUserId = NULL
                        WHERE RequestId = @requestId;",
                            MelronorConnection, transaction))
                        {
                            update.Parameters.AddWithValue("@personId", personId);
                            update.Parameters.AddWithValue("@payeeName", cleanPayee);
                            update.Parameters.Add("@requestDate", MySqlDbType.Date).Value = requestDate.Date;
                            update.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                            update.Parameters.AddWithValue("@purpose", cleanPurpose);
                            update.Parameters.AddWithValue("@status", StatusRequested);
                            update.Parameters.AddWithValue("@requestId", requestId);
                            update.ExecuteNonQuery();
                        }

                        // The lines and receipts are replaced wholesale rather than matched up.
                        // Every save gives the lines new LineId values and numbers SortOrder again
                        // from 1.
                        using (MySqlCommand removeLines = new MySqlCommand(
                            "DELETE FROM expense_request_lines WHERE RequestId = @requestId;",
                            MelronorConnection, transaction))
                        {
                            removeLines.Parameters.AddWithValue("@requestId", requestId);
                            removeLines.ExecuteNonQuery();
                        }
                        using (MySqlCommand removeReceipts = new MySqlCommand(
                            "DELETE FROM expense_request_receipts WHERE RequestId = @requestId;",
                            MelronorConnection, transaction))
                        {
                            removeReceipts.Parameters.AddWithValue("@requestId", requestId);
                            removeReceipts.ExecuteNonQuery();
                        }
                    }

                    InsertLines(transaction, requestId, cleanLines);
                    InsertReceipts(transaction, requestId, cleanReceipts);
                    // Commit comes only after the header, the lines and the receipts are all
                    // written. An exception in any of them lands in the catch with nothing kept.
                    transaction.Commit();
                }

                return requestId;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error saving expense request", ex);
                // Keeps a message that was set before the throw, and otherwise gives the general
                // one.
                error = string.IsNullOrEmpty(error) ? "The request could not be saved." : error;
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Delete a request that is still only requested, by the person who submitted it.
        ///
        /// This is deliberately not available once a reviewer has approved it or sent it back: an
        /// approved request is the accounts' record of the money, and a sent-back one is awaiting the
        /// person's own amendment.
        /// </summary>
        public bool DeleteRequest(int requestId, int actingUserId, out string error)
        {
            error = string.Empty;
            if (requestId <= 0)
            {
                error = "Select a request first.";
                return false;
            }
            if (actingUserId <= 0)
            {
                error = "Sign in before deleting a request.";
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return false;
            }

            try
            {
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    string status = string.Empty;
                    System.Nullable<int> owner = null;
                    using (MySqlCommand read = new MySqlCommand(
                        "SELECT Status, CreatedByUserId FROM expense_requests WHERE RequestId = @requestId;",
                        MelronorConnection, transaction))
                    {
                        read.Parameters.AddWithValue("@requestId", requestId);
                        using (MySqlDataReader reader = read.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                error = "That request was not found.";
                                return false;
                            }
                            status = ReadString(reader, "Status");
                            owner = ReadNullableInt(reader, "CreatedByUserId");
                        }
                    }

                    // Only a Requested request can be deleted. Approved and sent-back requests are
                    // refused before ownership is checked.
                    if (status != StatusRequested)
                    {
                        error = "Only a request that is still requested can be deleted.";
                        return false;
                    }
                    // A request with no CreatedByUserId compares unequal to every user id, so no
                    // one can delete it here.
                    if (owner != actingUserId)
                    {
                        error = "You can only delete a request you submitted.";
                        return false;
                    }

                    // The child rows are deleted explicitly, first, and in the same transaction.
                    // By the time the header goes, the CASCADE keys have nothing left to follow.
                    using (MySqlCommand removeLines = new MySqlCommand(
                        "DELETE FROM expense_request_lines WHERE RequestId = @requestId;",
                        MelronorConnection, transaction))
                    {
                        removeLines.Parameters.AddWithValue("@requestId", requestId);
                        removeLines.ExecuteNonQuery();
                    }
                    using (MySqlCommand removeReceipts = new MySqlCommand(
                        "DELETE FROM expense_request_receipts WHERE RequestId = @requestId;",
                        MelronorConnection, transaction))
                    {
                        removeReceipts.Parameters.AddWithValue("@requestId", requestId);
                        removeReceipts.ExecuteNonQuery();
                    }
                    using (MySqlCommand removeHeader = new MySqlCommand(
                        "DELETE FROM expense_requests WHERE RequestId = @requestId;",
                        MelronorConnection, transaction))
                    {
                        removeHeader.Parameters.AddWithValue("@requestId", requestId);
                        removeHeader.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting expense request " + requestId, ex);
                error = "The request could not be deleted.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Move a request on, either by approving it or by sending it back.
        ///
        /// <b>Only a request in an allowed status moves.</b> The <c>WHERE</c> clause carries the old
        /// status rather than checking it in C#, so two reviewers acting at once cannot both move the
        /// same request, and the one that did not is told plainly rather than silently overwritten.
        /// </summary>
        public bool SetReviewStatus(int requestId, string status, int reviewerUserId, out string error)
        {
            error = string.Empty;
            if (requestId <= 0)
            {
                error = "Select a request first.";
                return false;
            }
            if (status != StatusApproved && status != StatusSentBack)
            {
                error = "Choose approved or sent back.";
                return false;
            }
            if (reviewerUserId <= 0)
            {
                error = "Sign in before reviewing a request.";
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return false;
            }

            try
            {
                // Approving accepts a request still waiting AND one sent back; sending back
                // accepts only one still waiting.
                string fromStatus = status == StatusApproved
                    ? "Status IN (@requested, @sentBack)"
                    : "Status = @requested";
                string sql = @"
                    UPDATE expense_requests
                    SET Status = @status, ReviewedAt = @reviewedAt, ReviewedByUserId = @reviewerUserId
                    WHERE RequestId = @requestId AND " + fromStatus + ";";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", status);
                    // The review time comes from the local clock, as SubmittedAt does.
                    command.Parameters.Add("@reviewedAt", MySqlDbType.DateTime).Value = System.DateTime.Now;
                    command.Parameters.AddWithValue("@reviewerUserId", reviewerUserId);
                    command.Parameters.AddWithValue("@requestId", requestId);
                    command.Parameters.AddWithValue("@requested", StatusRequested);
                    command.Parameters.AddWithValue("@sentBack", StatusSentBack);

                    // Zero rows means either there is no such request or it is not in an allowed
                    // status, and both get the status message. When two reviewers act at once,
                    // only the first update still matches.
                    int rows = command.ExecuteNonQuery();
                    if (rows == 0)
                    {
                        error = status == StatusApproved
                            ? "Only a requested or sent-back request can be approved."
                            : "Only a requested request can be sent back.";
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error reviewing expense request " + requestId, ex);
                error = "The request could not be updated.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Save the reference a cheque or transfer has been given, which is keyed in later than the rest
        /// of the request.
        /// </summary>
        public bool SetReference(int requestId, string reference, out string error)
        {
            error = string.Empty;
            if (requestId <= 0)
            {
                error = "Select a request first.";
                return false;
            }

            // A blank or whitespace reference clears the column to NULL. Anything longer than 80
            // characters is cut to 80.
            string cleanReference = TrimToNull(reference, 80);

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The database connection is not available.";
                return false;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE expense_requests SET Reference = @reference WHERE RequestId = @requestId;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@reference", (object)cleanReference ?? System.DBNull.Value);
                    command.Parameters.AddWithValue("@requestId", requestId);
                    int rows = command.ExecuteNonQuery();
                    if (rows == 0)
                    {
                        error = "That request was not found.";
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Error saving expense reference " + requestId, ex);
                error = "The reference could not be saved.";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------------------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// The account each line points at must exist.
        ///
        /// <b>Said in code rather than left to the foreign key</b>, so the screen gets a plain message.
        /// </summary>
        private bool AccountsExist(IReadOnlyList<ExpenseLineWrite> lines, out string error)
        {
            error = string.Empty;

            HashSet<int> known = new HashSet<int>();
            using (MySqlCommand command = new MySqlCommand("SELECT AccountId FROM expense_accounts;", MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read()) known.Add(reader.GetInt32("AccountId"));
            }

            foreach (ExpenseLineWrite line in lines)
            {
                if (!known.Contains(line.AccountId))
                {
                    error = "Choose an account that is still on the list.";
                    return false;
                }
            }
            return true;
        }

        private void InsertLines(MySqlTransaction transaction, int requestId, IReadOnlyList<ExpenseLineWrite> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                using (MySqlCommand command = new MySqlCommand(@"
                INSERT INTO expense_request_lines (RequestId, AccountId, AccountName, Amount, Note, SortOrder)
                VALUES (@requestId, @accountId, @accountName, @amount, @note, @sortOrder);",
                    MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@requestId", requestId);
                    command.Parameters.AddWithValue("@accountId", lines[i].AccountId);
                    command.Parameters.AddWithValue("@accountName", lines[i].AccountName);
                    command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = lines[i].Amount;
                    // The note is trimmed to 500 characters, and a blank note is stored as NULL.
                    command.Parameters.AddWithValue("@note", (object)TrimToNull(lines[i].Note, 500) ?? System.DBNull.Value);
                    // SortOrder is the position plus one, so lines read back in the order the form
                    // gave them.
                    command.Parameters.AddWithValue("@sortOrder", i + 1);
                    command.ExecuteNonQuery();
                }
            }
        }

        private void InsertReceipts(MySqlTransaction transaction, int requestId, IReadOnlyList<string> receiptPaths)
        {
            // Each path becomes one row, in list order. ReceiptId order is the order GetRequests
            // reads them back in.
            foreach (string path in receiptPaths)
            {
                using (MySqlCommand command = new MySqlCommand(
                    "INSERT INTO expense_request_receipts (RequestId, FilePath) VALUES (@requestId, @filePath);",
                    MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@requestId", requestId);
                    command.Parameters.AddWithValue("@filePath", path);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Normalise a request's account lines and insist they add up to its total.
        ///
        /// <para>
        /// <b>Rounded to the penny before adding.</b> Six thirds of ten dollars cannot add back to ten if
        /// they are held in full precision; the amount a receipt or a ledger reads is the rounded one.
        /// </para>
        ///
        /// <para>
        /// <b>Comparing money to money, not to a tolerance.</b> A request whose lines are off by a penny is
        /// not saved, because a reader would find two numbers that disagree with no way to know which the
        /// author meant.
        /// </para>
        /// </summary>
        private static bool TryNormalizeLines(
            IReadOnlyList<ExpenseLineWrite> lines,
            decimal requestAmount,
            out List<ExpenseLineWrite> stored,
            out string error)
        {
            stored = new List<ExpenseLineWrite>();
            error = string.Empty;

            if (lines == null || lines.Count == 0)
            {
                error = "Add at least one account line.";
                return false;
            }

            decimal total = 0m;
            foreach (ExpenseLineWrite line in lines)
            {
                // A null line or a line with no account stops the whole save. Nothing partly
                // normalised is kept.
                if (line == null || line.AccountId <= 0)
                {
                    error = "Choose an account on every line.";
                    return false;
                }
                string accountName = TrimToLength(line.AccountName, 100);
                if (accountName.Length == 0)
                {
                    error = "Choose an account on every line.";
                    return false;
                }
                // Each line is rounded to the penny before it is added. Example: 10.00 split three
                // ways gives 3.333… per line, which rounds to 3.33. The three lines add to 9.99,
                // so the save is refused until one line reads 3.34.
                decimal lineAmount = decimal.Round(line.Amount, 2, System.MidpointRounding.AwayFromZero);
                // 9999999999.99 is the largest value DECIMAL(12,2) holds, so a line past it is
                // refused here rather than by MySQL.
                if (lineAmount <= 0m || lineAmount > 9999999999.99m)
                {
                    error = "Enter an amount greater than zero on every account line.";
                    return false;
                }

                total += lineAmount;
                // The stored line carries the trimmed name and the rounded amount. A null note
                // becomes empty here, and InsertLines turns an empty note into NULL.
                stored.Add(new ExpenseLineWrite
                {
                    AccountId = line.AccountId,
                    AccountName = accountName,
                    Amount = lineAmount,
                    Note = line.Note ?? string.Empty
                });
            }

            total = decimal.Round(total, 2, System.MidpointRounding.AwayFromZero);
            // The total is checked only after the lines. A request with valid lines and a zero
            // total therefore reports the amount message, not a line message.
            if (requestAmount <= 0m || requestAmount > 9999999999.99m)
            {
                error = "Enter an amount greater than zero.";
                return false;
            }
            // Exact equality: a total of 100.00 with lines of 60.00 and 39.99 is refused, with no
            // penny of slack.
            if (total != requestAmount)
            {
                error = "The account lines must add up to the request total before it can be saved.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drop the blank paths and keep the rest, refusing a file that is not an image or a PDF.
        /// </summary>
        private static bool TryNormalizeReceipts(IReadOnlyList<string> receiptPaths, out List<string> stored, out string error)
        {
            stored = new List<string>();
            error = string.Empty;

            // A null list means no receipts and is not an error.
            if (receiptPaths == null) return true;

            foreach (string path in receiptPaths)
            {
                if (string.IsNullOrWhiteSpace(path)) continue;
                string clean = path.Trim();
                // A path over 500 characters is refused rather than cut to fit, because a
                // shortened path would name a different file. The 500 matches FilePath
                // VARCHAR(500).
                if (clean.Length > 500)
                {
                    error = "A receipt path is too long.";
                    return false;
                }
                if (!IsReceiptExtension(clean))
                {
                    error = "Receipt files must be an image or a PDF.";
                    return false;
                }
                // Duplicate paths are kept, each as its own receipt row.
                stored.Add(clean);
            }
            return true;
        }

        /// <summary>
        /// The receipt types the app attaches: common image formats and PDF.
        ///
        /// <para>
        /// <b>A name can be made to mislead.</b> A thing called "receipt.png.exe" is rejected, because
        /// only the end of the name is looked at.
        /// </para>
        /// </summary>
        private static bool IsReceiptExtension(string path)
        {
            string extension;
            try
            {
                // GetExtension looks only at what follows the last dot. So "receipt.png.exe" gives
                // ".exe", and a name with no dot gives an empty string, which matches none of the
                // types below.
                extension = System.IO.Path.GetExtension(path);
            }
            catch (System.ArgumentException)
            {
                // Where GetExtension throws ArgumentException for characters it does not accept,
                // the path is refused.
                return false;
            }

            // The comparison is ordinal and ignores case, so "SCAN.PDF" is accepted.
            return extension.Equals(".png", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".jpg", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".jpeg", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".gif", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".bmp", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".tif", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".tiff", System.StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".pdf", System.StringComparison.OrdinalIgnoreCase);
        }

        private void EnsureForeignKey(string tableName, string constraintName, string alterSql)
        {
            // DATABASE() limits the count to the current schema, so a constraint with the same
            // name in another database on the server does not count as present.
            int exists = ReadSchemaCount(MelronorConnection, @"
                SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = @tableName
                  AND CONSTRAINT_NAME = @name;",
                command =>
                {
                    command.Parameters.AddWithValue("@tableName", tableName);
                    command.Parameters.AddWithValue("@name", constraintName);
                });
            // A match by name is enough. A constraint with this name but a different definition is
            // left as it is.
            if (exists > 0) return;

            try
            {
                CloseActiveReader(MelronorConnection);
                using (MySqlCommand command = new MySqlCommand(alterSql, MelronorConnection))
                    command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // Logged rather than raised, so the remaining keys in the list are still tried.
                SimpleFileLogger.LogError("Expense foreign key " + constraintName + " was not added", ex);
            }
        }

        private static string ReadString(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // NULL comes back as an empty string, never null. A NULL Reference or Note and an
            // empty one read the same.
            if (reader.IsDBNull(ordinal)) return string.Empty;
            return reader.GetString(ordinal);
        }

        private static System.Nullable<int> ReadNullableInt(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal)) return null;
            return reader.GetInt32(ordinal);
        }

        private static System.Nullable<System.DateTime> ReadNullableDate(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal)) return null;
            return reader.GetDateTime(ordinal);
        }

        private static bool ReadBool(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // NULL reads as false.
            return !reader.IsDBNull(ordinal) && reader.GetBoolean(ordinal);
        }

        private static string TrimToNull(string value, int maxLength)
        {
            string clean = TrimToLength(value, maxLength);
            // An empty result after trimming becomes null, which callers store as SQL NULL.
            return clean.Length == 0 ? null : clean;
        }

        private static string TrimToLength(string value, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            string clean = value.Trim();
            // Trimmed before it is cut, so leading spaces do not use up the limit. The cut is
            // silent.
            if (clean.Length > maxLength) clean = clean.Substring(0, maxLength);
            return clean;
        }

        /// <summary>
        /// One chart-of-accounts entry.
        ///
        /// The account is what a line is charged to, and what the split on a request is made of, so an
        /// account is retired rather than removed, which keeps the history and stops it being offered again.
        /// </summary>
        public struct ExpenseAccount
        {
            /// <summary>The account's id, or <c>0</c> for an account that has not been saved yet.</summary>
            public int AccountId { readonly get; set; }

            /// <summary>The account name, which is what a request's lines carry a copy of.</summary>
            public string Name { get; set; }

            /// <summary>
            /// Whether the account can still be charged to.
            ///
            /// <para>
            /// A retired account is kept rather than deleted, because a line carries an id into it.
            /// </para>
            /// </summary>
            public bool IsActive { get; set; }

            /// <summary>An active, unsaved account with an empty name.</summary>
            public ExpenseAccount()
            {
                // This constructor runs for new ExpenseAccount(). default(ExpenseAccount) and
                // array elements skip it, giving a null Name and IsActive false. ToString copes
                // with the null name.
                AccountId = 0;
                Name = string.Empty;
                IsActive = true;
            }

            /// <summary>The account's name, which is what the account list and a request's lines show.</summary>
            public override string ToString()
            {
                return Name ?? string.Empty;
            }
        }

        /// <summary>
        /// One expense request: the header, and the account lines and receipts that hold the split and
        /// the proof behind it.
        /// </summary>
        public sealed class ExpenseRequest
        {
            /// <summary>The request's id.</summary>
            public int RequestId { get; set; }

            /// <summary>The person to be reimbursed. Kept with the name, so this can fall away.</summary>
            public System.Nullable<int> PersonId { get; set; }

            /// <summary>The expense's date, as set by the submitter.</summary>
            public System.DateTime RequestDate { get; set; }

            /// <summary>The total being requested. Its lines must add up to this to its penny.</summary>
            public decimal Amount { get; set; }

            /// <summary>When the request was submitted.</summary>
            public System.DateTime SubmittedAt { get; set; }

            /// <summary>The user it was made by, so a person can see only their own.</summary>
            public System.Nullable<int> CreatedByUserId { get; set; }

            /// <summary>When it was last reviewed, if it has been.</summary>
            public System.Nullable<System.DateTime> ReviewedAt { get; set; }

            /// <summary>The user who reviewed it, if it has been.</summary>
            public System.Nullable<int> ReviewedByUserId { get; set; }

            /// <summary>
            /// The person it is to be paid to, kept with the link so the request survives the person
            /// being removed.
            /// </summary>
            public string PayeeName { get; set; } = string.Empty;

            /// <summary>Why the expense was incurred.</summary>
            public string Purpose { get; set; } = string.Empty;

            /// <summary>
            /// The request's status: <see cref="ExpensesDatabase.StatusRequested"/>,
            /// <see cref="ExpensesDatabase.StatusApproved"/> or <see cref="ExpensesDatabase.StatusSentBack"/>.
            /// </summary>
            public string Status { get; set; } = StatusRequested;

            /// <summary>The cheque number or transfer reference, if the payment has been made.</summary>
            public string Reference { get; set; } = string.Empty;

            /// <summary>Its account split, which is what makes more than one account possible at all.</summary>
            public List<ExpenseLine> Lines { get; set; } = new List<ExpenseLine>();

            /// <summary>The receipts or invoices behind the claim, as file paths.</summary>
            public List<string> ReceiptPaths { get; set; } = new List<string>();
        }

        /// <summary>
        /// One account line of a request, which is what the split is made of.
        /// </summary>
        public sealed class ExpenseLine
        {
            /// <summary>The line's id.</summary>
            public int LineId { get; set; }

            /// <summary>The request the line belongs to.</summary>
            public int RequestId { get; set; }

            /// <summary>The account the line was charged to. Kept even once that account is retired.</summary>
            public int AccountId { get; set; }

            /// <summary>This account's slice of the request.</summary>
            public decimal Amount { get; set; }

            /// <summary>The account's name as it was when the line was saved.</summary>
            public string AccountName { get; set; } = string.Empty;

            /// <summary>A note on the line, if any.</summary>
            public string Note { get; set; } = string.Empty;
        }

        /// <summary>
        /// A line of a request as the form hands it to <see cref="SaveRequest"/>, which is not an
        /// <see cref="ExpenseLine"/> because it has no id.
        /// </summary>
        public sealed class ExpenseLineWrite
        {
            /// <summary>The account the line is to be charged to.</summary>
            public int AccountId { get; set; }
            /// <summary>
            /// Copied onto the stored line as the account's name at the time. It is trimmed to 100
            /// characters and must not be empty when the request is saved.
            /// </summary>
            public string AccountName { get; set; } = string.Empty;

            /// <summary>This account's slice of the request.</summary>
            public decimal Amount { get; set; }

            /// <summary>A note on the line, if any.</summary>
            public string Note { get; set; } = string.Empty;
        }
    }
}
