/*
 * Persists yearly budgets in MySQL and moves them through their lifecycle: draft editing,
 * submission, approval, adoption and sending back, plus amendments to lines once a budget is
 * locked. Every public method first calls CreateBudgetTables, which opens and closes its own
 * connection, and then opens the shared MelronorConnection again for its own work, closing it in a
 * finally block. Writes that must stay consistent run inside one transaction. Each such write
 * checks the caller's expected row_version against the stored one, then updates with "row_version
 * = @version" in the WHERE clause, so a concurrent edit shows up as zero affected rows and a
 * "Conflict" result. Audit rows go to budget_history in the same transaction as the change they
 * describe, and BudgetRules makes the status and validation decisions.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo {
    /// <summary>
    /// All members share the single MelronorConnection inherited from PrineZoDatabase, so calls
    /// must not overlap: each public method connects, works and disconnects, and private helpers
    /// assume a connection is already open. Failures are logged through SimpleFileLogger and turned
    /// into a return value (0, null, an empty list or a Fail result) rather than thrown.
    /// </summary>
    public class BudgetDatabase : PrineZoDatabase {
        /// <summary>
        /// Process-wide instance created by the static initializer; the public constructor still
        /// allows separate instances, and each of those drives the inherited connection members on
        /// its own.
        /// </summary>
        public static BudgetDatabase Instance { get { return _instance; } }

        /// <summary>
        /// Holds the defaults that new budgets copy. The code only ever reads and writes the row
        /// with settings_id = 1, which CreateBudgetTables seeds.
        /// </summary>
        public const string CreateSettingsSql = @"
            CREATE TABLE IF NOT EXISTS budget_settings (
                settings_id INT NOT NULL PRIMARY KEY,
                year_kind VARCHAR(20) NOT NULL,
                fiscal_start_month INT NOT NULL,
                changed_by_user_id INT NULL,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL
            )";

        /// <summary>
        /// One row per year, enforced by uk_budgets_year, which lets FindBudgetId and
        /// ReadBudgetByYear treat the year as a key. year_kind and fiscal_start_month are copied
        /// from budget_settings when the row is created and can then change per budget. row_version
        /// starts at 1 and is raised by every versioned update.
        /// </summary>
        public const string CreateBudgetsSql = @"
            CREATE TABLE IF NOT EXISTS budgets (
                budget_id INT AUTO_INCREMENT PRIMARY KEY,
                budget_year INT NOT NULL,
                year_kind VARCHAR(20) NOT NULL,
                fiscal_start_month INT NOT NULL,
                status VARCHAR(20) NOT NULL,
                approved_by_user_id INT NULL,
                approved_by_name VARCHAR(200) NULL,
                approved_at DATETIME NULL,
                adopted_by_user_id INT NULL,
                adopted_by_name VARCHAR(200) NULL,
                adopted_at DATETIME NULL,
                row_version INT NOT NULL DEFAULT 1,
                changed_by_user_id INT NULL,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL,
                UNIQUE KEY uk_budgets_year (budget_year)
            )";

        /// <summary>
        /// line_kind is "Expense" or "Income" in this code. Expense lines carry account_id from
        /// expense_accounts; income lines keep it NULL and are identified by line_name. Deleting a
        /// budget removes its lines through the cascade, and deleting a line in turn cascades to
        /// its amendments and comments.
        /// </summary>
        public const string CreateLinesSql = @"
            CREATE TABLE IF NOT EXISTS budget_lines (
                line_id INT AUTO_INCREMENT PRIMARY KEY,
                budget_id INT NOT NULL,
                line_kind VARCHAR(20) NOT NULL,
                account_id INT NULL,
                line_name VARCHAR(200) CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci NOT NULL,
                budgeted_amount DECIMAL(12,2) NOT NULL DEFAULT 0,
                notes TEXT NULL,
                changed_by_user_id INT NULL,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL,
                row_version INT NOT NULL DEFAULT 1,
                FOREIGN KEY (budget_id) REFERENCES budgets(budget_id) ON DELETE CASCADE
            )";

        /// <summary>
        /// previous_amount records the line amount when the amendment was first opened, and
        /// proposed_amount the latest request. Rows whose status is "Proposed" or "Approved" count
        /// as open; "Adopted" and "SentBack" rows stay as a record but are no longer read as the
        /// open amendment.
        /// </summary>
        public const string CreateAmendmentsSql = @"
            CREATE TABLE IF NOT EXISTS budget_amendments (
                amendment_id INT AUTO_INCREMENT PRIMARY KEY,
                budget_id INT NOT NULL,
                line_id INT NOT NULL,
                previous_amount DECIMAL(12,2) NOT NULL,
                proposed_amount DECIMAL(12,2) NOT NULL,
                status VARCHAR(20) NOT NULL,
                note TEXT NULL,
                row_version INT NOT NULL DEFAULT 1,
                actor_user_id INT NULL,
                actor_name VARCHAR(200) NOT NULL,
                created_at DATETIME NOT NULL,
                FOREIGN KEY (line_id) REFERENCES budget_lines(line_id) ON DELETE CASCADE
            )";

        /// <summary>
        /// Comments are append-only in this class: they are inserted by AddComment, read by
        /// AttachChildren, and removed only through the cascade when their line is deleted.
        /// </summary>
        public const string CreateCommentsSql = @"
            CREATE TABLE IF NOT EXISTS budget_comments (
                comment_id INT AUTO_INCREMENT PRIMARY KEY,
                line_id INT NOT NULL,
                author_user_id INT NULL,
                author_name VARCHAR(200) NOT NULL,
                body TEXT NOT NULL,
                created_at DATETIME NOT NULL,
                FOREIGN KEY (line_id) REFERENCES budget_lines(line_id) ON DELETE CASCADE
            )";

        /// <summary>
        /// The composite primary key gives one row per user per budget, which TouchPresence relies
        /// on for its insert-or-update.
        /// </summary>
        public const string CreatePresenceSql = @"
            CREATE TABLE IF NOT EXISTS budget_presence (
                budget_id INT NOT NULL,
                user_id INT NOT NULL,
                user_name VARCHAR(200) NOT NULL,
                last_seen DATETIME NOT NULL,
                PRIMARY KEY (budget_id, user_id),
                FOREIGN KEY (budget_id) REFERENCES budgets(budget_id) ON DELETE CASCADE
            )";

        /// <summary>
        /// This table has no foreign keys, so history entries stay in place after an income line is
        /// removed, and line_name keeps the name the line had at the time.
        /// </summary>
        public const string CreateHistorySql = @"
            CREATE TABLE IF NOT EXISTS budget_history (
                history_id INT AUTO_INCREMENT PRIMARY KEY,
                budget_id INT NOT NULL,
                line_id INT NULL,
                action VARCHAR(40) NOT NULL,
                line_name VARCHAR(200) NULL,
                actor_user_id INT NULL,
                actor_name VARCHAR(200) NOT NULL,
                note TEXT NULL,
                created_at DATETIME NOT NULL
            )";

        /// <summary>
        /// Adds a zero-amount line for each active expense account that has no line in this budget
        /// yet, matched on account_id, so running it again adds nothing new. The explicit COLLATE
        /// makes the account name take the line column's collation when it is copied across tables.
        /// </summary>
        public const string SyncExpenseInsertSql = @"
            INSERT INTO budget_lines (budget_id, line_kind, account_id, line_name, budgeted_amount, changed_by_name, changed_at, row_version)
            SELECT @budget, 'Expense', a.AccountId, (a.Name COLLATE utf8mb4_unicode_ci), 0, @name, NOW(), 1
            FROM expense_accounts a
            WHERE a.IsActive = 1
              AND NOT EXISTS (
                SELECT 1 FROM budget_lines l WHERE l.budget_id = @budget AND l.account_id = a.AccountId);";

        /// <summary>
        /// Copies any renamed account name onto its expense lines. Both sides are cast to
        /// utf8mb4_unicode_ci so the comparison runs under one collation even when the two tables
        /// were created with different defaults. Being case-insensitive, that collation treats
        /// names that differ only in letter case as equal and leaves them unchanged.
        /// </summary>
        public const string SyncExpenseRenameSql = @"
            UPDATE budget_lines l
            INNER JOIN expense_accounts a ON a.AccountId = l.account_id
            SET l.line_name = (a.Name COLLATE utf8mb4_unicode_ci)
            WHERE l.budget_id = @budget AND l.line_kind = 'Expense'
              AND (l.line_name COLLATE utf8mb4_unicode_ci) <> (a.Name COLLATE utf8mb4_unicode_ci);";

        /// <summary>
        /// Used by AlignColumnCollation only when information_schema reports a collation other than
        /// utf8mb4_unicode_ci for the column.
        /// </summary>
        public const string AlignBudgetLineNameSql = "ALTER TABLE budget_lines MODIFY line_name VARCHAR(200) CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci NOT NULL";
        public const string AlignExpenseAccountNameSql = "ALTER TABLE expense_accounts MODIFY Name VARCHAR(100) CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci NOT NULL";

        /// <summary>
        /// Idempotent schema setup called at the start of nearly every public method. It manages
        /// its own connection and disconnects in finally, so callers must open their own connection
        /// after it returns, never before.
        /// </summary>
        public void CreateBudgetTables() {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try {
                // Order matters for the foreign keys: budgets must exist before budget_lines and
                // budget_presence, and budget_lines before budget_amendments and budget_comments.
                Ensure(CreateSettingsSql);
                Ensure(CreateBudgetsSql);
                Ensure(CreateLinesSql);
                Ensure(CreateAmendmentsSql);
                Ensure(CreateCommentsSql);
                Ensure(CreatePresenceSql);
                Ensure(CreateHistorySql);
                // Collation alignment has its own catch so that a failed ALTER is logged without
                // skipping the settings seed below.
                try { AlignBudgetStringCollations(); }
                catch (Exception ex) { SimpleFileLogger.LogError("Could not align budget name collations", ex); }
                // INSERT IGNORE writes the default row (calendar year, month 1) only when
                // settings_id 1 is missing; an existing row, including one saved by
                // SaveYearSettings, is left untouched.
                using var seed = new MySqlCommand("INSERT IGNORE INTO budget_settings (settings_id, year_kind, fiscal_start_month, changed_by_name, changed_at) VALUES (1, 'Calendar', 1, 'LorleVel', NOW());", MelronorConnection);
                seed.ExecuteNonQuery();
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error creating budget tables", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns a fresh BudgetSettingsModel with its own default values when the connection
        /// fails, the row is missing or the read throws, so callers always get an object back and
        /// never null.
        /// </summary>
        public BudgetSettingsModel GetSettings() {
            CreateBudgetTables();
            var result = new BudgetSettingsModel();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try {
                using var command = new MySqlCommand("SELECT year_kind, fiscal_start_month FROM budget_settings WHERE settings_id = 1;", MelronorConnection);
                using var reader = command.ExecuteReader();
                if (reader.Read()) {
                    result.YearKind = ReadString(reader, "year_kind");
                    result.FiscalStartMonth = reader.GetInt32("fiscal_start_month");
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error reading budget settings", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return result;
        }

        /// <summary>
        /// Returns the id of the budget for the year, creating a Draft one first if none exists,
        /// and in every successful case tops up its expense lines from the accounts. Returns 0 when
        /// the connection fails or anything throws. The insert and its history row run without a
        /// transaction.
        /// </summary>
        public int EnsureBudget(int year, int userId, string userName) {
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try {
                // FindBudgetId returns 0 when no row matches, so any value of 0 or below means the
                // budget still has to be created.
                int id = FindBudgetId(year);
                if (id <= 0) {
                    var settings = ReadSettingsOpen();
                    using var create = new MySqlCommand(@"
                        INSERT INTO budgets (budget_year, year_kind, fiscal_start_month, status, row_version, changed_by_user_id, changed_by_name, changed_at)
                        VALUES (@year, @kind, @month, 'Draft', 1, @userId, @name, NOW());", MelronorConnection);
                    create.Parameters.AddWithValue("@year", year);
                    // Settings are sanitised again here: a blank year_kind becomes "Calendar" and
                    // a month outside 1..12 becomes 1. For example, a stored month of 0 creates
                    // the budget with fiscal_start_month 1.
                    create.Parameters.AddWithValue("@kind", string.IsNullOrWhiteSpace(settings.YearKind) ? "Calendar" : settings.YearKind);
                    create.Parameters.AddWithValue("@month", settings.FiscalStartMonth >= 1 && settings.FiscalStartMonth <= 12 ? settings.FiscalStartMonth : 1);
                    create.Parameters.AddWithValue("@userId", UserOrNull(userId));
                    create.Parameters.AddWithValue("@name", CleanName(userName));
                    create.ExecuteNonQuery();
                    // LastInsertedId reports the AUTO_INCREMENT value generated by this insert on
                    // this connection, which becomes the new budget_id.
                    id = (int)create.LastInsertedId;
                    // Passing null for the transaction makes WriteHistory build a command without
                    // one, matching the untransacted insert above.
                    WriteHistory(id, null, "Created", string.Empty, userId, userName, null, null);
                }
                // Runs for existing budgets too, so every call to EnsureBudget picks up newly
                // added active accounts and renamed accounts.
                SyncExpenseLines(id, userName);
                return id;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error ensuring a budget", ex); return 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Read-only: returns null when no budget exists for the year (it never creates one) or
        /// when loading fails. Otherwise returns the budget with its lines, each line's comments
        /// and open amendment, and its history.
        /// </summary>
        public BudgetModel Load(int year) {
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            try {
                var budget = ReadBudgetByYear(year, null);
                if (budget == null) return null;
                budget.Lines = ReadLines(budget.BudgetId, null);
                // AttachChildren issues its own queries by line id, so it must run after ReadLines
                // has filled budget.Lines.
                AttachChildren(budget.Lines);
                budget.History = ReadHistory(budget.BudgetId);
                return budget;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error loading a budget", ex); return null; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Changes the year kind and fiscal start month of one budget and also stores them in
        /// budget_settings for budgets created later, both in one transaction.
        /// </summary>
        public BudgetActionResult SaveYearSettings(int budgetId, int expectedVersion,
                string yearKind, int fiscalStartMonth, int userId, string userName) {
            // Out-of-range months become 1, so both 0 and 13 are saved as month 1.
            if (fiscalStartMonth < 1 || fiscalStartMonth > 12) fiscalStartMonth = 1;
            // Any value that is not "Fiscal" under a case-insensitive match, including null,
            // becomes "Calendar".
            if (!string.Equals(yearKind, "Fiscal", StringComparison.OrdinalIgnoreCase)) yearKind = "Calendar";
            // Normalisation happens before CreateBudgetTables, which must in turn run before the
            // connect below because it disconnects on its way out.
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var budget = ReadBudgetById(budgetId, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                // The version check runs before the status check, so a stale caller receives
                // "Conflict" even when the budget has since become locked.
                if (BudgetRules.IsConflict(expectedVersion, budget.RowVersion)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                if (BudgetRules.IsLocked(budget.Status)) { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", null); }

                // The same statement clears any approval, so a budget that was approved has to be
                // approved again after its year settings change.
                using var update = new MySqlCommand(@"
                    UPDATE budgets
                    SET year_kind = @kind, fiscal_start_month = @month, row_version = row_version + 1,
                        changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW(),
                        approved_by_user_id = NULL, approved_by_name = NULL, approved_at = NULL
                    WHERE budget_id = @id AND row_version = @version;", MelronorConnection, tx);
                update.Parameters.AddWithValue("@kind", yearKind);
                update.Parameters.AddWithValue("@month", fiscalStartMonth);
                update.Parameters.AddWithValue("@userId", UserOrNull(userId));
                update.Parameters.AddWithValue("@name", CleanName(userName));
                update.Parameters.AddWithValue("@id", budgetId);
                update.Parameters.AddWithValue("@version", expectedVersion);
                // A row count other than 1 means another writer raised row_version between the
                // read and this update, and everything is rolled back.
                if (update.ExecuteNonQuery() != 1) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }

                // Remember the choice for the next year's budget.
                using (var remember = new MySqlCommand(@"
                    UPDATE budget_settings
                    SET year_kind = @kind, fiscal_start_month = @month, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                    WHERE settings_id = 1;", MelronorConnection, tx)) {
                    remember.Parameters.AddWithValue("@kind", yearKind);
                    remember.Parameters.AddWithValue("@month", fiscalStartMonth);
                    remember.Parameters.AddWithValue("@userId", UserOrNull(userId));
                    remember.Parameters.AddWithValue("@name", CleanName(userName));
                    remember.ExecuteNonQuery();
                }
                // The note records the new settings with invariant formatting, for example "Fiscal
                // 7" for a fiscal year starting in month 7.
                WriteHistory(budgetId, null, "YearSettings", string.Empty, userId, userName, yearKind + " " + fiscalStartMonth.ToString(System.Globalization.CultureInfo.InvariantCulture), tx);
                tx.Commit();
                return BudgetActionResult.Done("Saved", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error saving budget year settings", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        // Save one line. Editing an open year queues an amendment; editing a planning budget updates it
        // directly and may clear its approval.
        public BudgetActionResult SaveLine(BudgetLineModel line, int expectedVersion, int userId, string userName) {
            // Validation runs before any database work, so an invalid amount returns the error
            // from BudgetRules.ValidateAmount without touching the connection.
            string amountError = BudgetRules.ValidateAmount(line.BudgetedAmount);
            if (amountError != null) return BudgetActionResult.Fail(amountError, null);
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                // The stored line, read inside the transaction, provides the current amount,
                // version, budget and name that the rest of the method relies on.
                var current = ReadLine(line.LineId, tx);
                if (current == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                // On a version mismatch the caller gets back the current stored line so they can
                // see what changed.
                if (BudgetRules.IsConflict(expectedVersion, current.RowVersion)) {
                    tx.Rollback();
                    // Comments and the open amendment are attached only after the rollback,
                    // because AttachChildren builds commands without the transaction.
                    AttachChildren(new List<BudgetLineModel> { current });
                    return BudgetActionResult.Fail("Conflict", current);
                }
                var budget = ReadBudgetById(current.BudgetId, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }

                // When BudgetRules.ChangeIsAmendment applies to this status and amount change, the
                // stored amount is left alone and the new figure is queued as a proposed
                // amendment.
                if (BudgetRules.ChangeIsAmendment(budget.Status, current.BudgetedAmount, line.BudgetedAmount)) {
                    UpsertAmendment(budget.BudgetId, current, line.BudgetedAmount, userId, userName, tx);
                    // BumpLine raises the line's version and saves the notes so other editors see
                    // a conflict. If it hits no row, the line is re-read without a transaction
                    // after the rollback and returned with the "Conflict" failure.
                    if (!BumpLine(current.LineId, expectedVersion, userId, userName, line.Notes, tx)) { tx.Rollback(); current = ReadLine(line.LineId, null); return BudgetActionResult.Fail("Conflict", current); }
                    WriteHistory(budget.BudgetId, current.LineId, "AmendmentProposed", current.Name, userId, userName, line.BudgetedAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), tx);
                    tx.Commit();
                    // Both versioned updates raise row_version by exactly one from the expected
                    // value, so the caller's copy can be advanced without another read. In this
                    // branch BudgetedAmount deliberately keeps the old stored value.
                    current.RowVersion = expectedVersion + 1;
                    return BudgetActionResult.Done("Saved", current, 0);
                }

                // Direct edit path: the amount and notes are written together under the version
                // guard, and zero affected rows counts as a conflict.
                if (!UpdateAmount(current.LineId, expectedVersion, line.BudgetedAmount, line.Notes, userId, userName, tx)) {
                    tx.Rollback();
                    return BudgetActionResult.Fail("Conflict", ReadLine(line.LineId, null));
                }
                // When BudgetRules.EditClearsApproval says so, the budget's approval is dropped;
                // ClearApproval also raises the budget's own row_version.
                if (BudgetRules.EditClearsApproval(budget.Status, current.BudgetedAmount, line.BudgetedAmount)) ClearApproval(budget.BudgetId, tx);
                // History records only real amount changes, so a notes-only save bumps the line
                // version but writes no history row.
                if (current.BudgetedAmount != line.BudgetedAmount) WriteHistory(budget.BudgetId, current.LineId, "AmountChanged", current.Name, userId, userName, line.BudgetedAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), tx);
                tx.Commit();
                // The returned model mirrors what was just committed, with its version advanced by
                // one.
                current.BudgetedAmount = line.BudgetedAmount;
                current.RowVersion = expectedVersion + 1;
                return BudgetActionResult.Done("Saved", current, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error saving a budget line", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Adds an income line named after a fund. When the budget is locked, the line is created
        /// at zero and the requested amount goes into an amendment instead.
        /// </summary>
        public BudgetActionResult AddIncomeLine(int budgetId, string fundName, decimal amount, int userId, string userName) {
            // The null-coalescing chain reports the fund error first and checks the amount only
            // when the fund name is valid.
            string error = BudgetRules.ValidateFund(fundName) ?? BudgetRules.ValidateAmount(amount);
            if (error != null) return BudgetActionResult.Fail(error, null);
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var budget = ReadBudgetById(budgetId, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                string fund = fundName.Trim();
                // Fund names are compared after trimming, and a duplicate fund in the same budget
                // is reported as "WrongStatus".
                if (FundExists(budgetId, fund, tx)) { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", null); }

                // For example, a locked budget with amount 500 gets a line at 0.00 and an
                // amendment with previous 0.00 and proposed 500.00; an unlocked budget gets the
                // line at 500.00 directly.
                decimal startAmount = BudgetRules.IsLocked(budget.Status) ? 0m : amount;
                int lineId = InsertLine(budgetId, "Income", 0, fund, startAmount, userId, userName, tx);
                // A locked budget with a zero amount takes neither amendment nor history here and
                // falls through to the else branch, logging "IncomeAdded" at 0.00.
                if (BudgetRules.IsLocked(budget.Status) && amount != 0m) {
                    var line = new BudgetLineModel { LineId = lineId, Name = fund, BudgetedAmount = 0m };
                    UpsertAmendment(budgetId, line, amount, userId, userName, tx);
                    WriteHistory(budgetId, lineId, "AmendmentProposed", fund, userId, userName, amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), tx);
                } else {
                    // Adding income to a submitted budget invalidates any approval it has already
                    // received.
                    if (budget.Status == "Proposed") ClearApproval(budgetId, tx);
                    WriteHistory(budgetId, lineId, "IncomeAdded", fund, userId, userName, startAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), tx);
                }
                tx.Commit();
                return BudgetActionResult.Done("Saved", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error adding an income line", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Deletes an income line, but only from a Draft budget; every other case returns
        /// "WrongStatus" with the line.
        /// </summary>
        public BudgetActionResult RemoveIncomeLine(int lineId, int expectedVersion, int userId, string userName) {
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var line = ReadLine(lineId, tx);
                if (line == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                if (BudgetRules.IsConflict(expectedVersion, line.RowVersion)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", line); }
                var budget = ReadBudgetById(line.BudgetId, tx);
                // A missing budget, a budget that is not Draft, or an expense line are all
                // rejected with the same "WrongStatus" code.
                if (budget == null || budget.Status != "Draft" || line.Kind != "Income") { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", line); }

                // The version guard in the DELETE catches edits that land between the read and
                // this statement. The cascade on budget_lines removes the line's amendments and
                // comments along with it.
                using var delete = new MySqlCommand("DELETE FROM budget_lines WHERE line_id = @id AND row_version = @version;", MelronorConnection, tx);
                delete.Parameters.AddWithValue("@id", lineId);
                delete.Parameters.AddWithValue("@version", expectedVersion);
                if (delete.ExecuteNonQuery() != 1) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", line); }
                // No line id is recorded because the line row no longer exists; the name is kept
                // in the history text instead.
                WriteHistory(line.BudgetId, null, "IncomeRemoved", line.Name, userId, userName, null, tx);
                tx.Commit();
                return BudgetActionResult.Done("Removed", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error removing an income line", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Appends a comment to an existing line. It uses no transaction and no version check, so
        /// comments never conflict with other edits, and a blank body is rejected with "NeedNote".
        /// </summary>
        public BudgetActionResult AddComment(int lineId, string body, int userId, string userName) {
            if (string.IsNullOrWhiteSpace(body)) return BudgetActionResult.Fail("NeedNote", null);
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                // The line lookup runs before the insert so that a missing line returns "NotFound"
                // rather than failing on the foreign key.
                var line = ReadLine(lineId, null);
                if (line == null) return BudgetActionResult.Fail("NotFound", null);
                using var command = new MySqlCommand(@"
                    INSERT INTO budget_comments (line_id, author_user_id, author_name, body, created_at)
                    VALUES (@line, @userId, @name, @body, NOW());", MelronorConnection);
                command.Parameters.AddWithValue("@line", lineId);
                command.Parameters.AddWithValue("@userId", UserOrNull(userId));
                command.Parameters.AddWithValue("@name", CleanName(userName));
                command.Parameters.AddWithValue("@body", body.Trim());
                command.ExecuteNonQuery();
                return BudgetActionResult.Done("Saved", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error adding a budget comment", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Moves a budget to "Proposed" and clears any earlier approval, so every submission needs
        /// a fresh approval.
        /// </summary>
        public BudgetActionResult Submit(int budgetId, int expectedVersion, int userId, string userName) {
            return ChangeBudget(budgetId, expectedVersion, userId, userName,
                budget => BudgetRules.CanSubmit(budget.Status),
                @"
                UPDATE budgets SET status = 'Proposed', row_version = row_version + 1,
                    approved_by_user_id = NULL, approved_by_name = NULL, approved_at = NULL,
                    changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                WHERE budget_id = @id AND row_version = @version;", "Submitted", null);
        }

        /// <summary>
        /// Approval keeps the status "Proposed" and only stamps who approved and when. The WHERE
        /// clause repeats the status and the not-yet-approved condition so that a concurrent
        /// approval or status change matches no row and becomes a "Conflict".
        /// </summary>
        public BudgetActionResult Approve(int budgetId, int expectedVersion, int userId, string userName) {
            return ChangeBudget(budgetId, expectedVersion, userId, userName,
                budget => BudgetRules.CanApprove(budget.Status, budget.ApprovedAt),
                @"
                UPDATE budgets SET approved_by_user_id = @userId, approved_by_name = @name, approved_at = NOW(),
                    row_version = row_version + 1, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                WHERE budget_id = @id AND row_version = @version AND status = 'Proposed' AND approved_at IS NULL;", "Approved", null);
        }

        /// <summary>
        /// Written out in full rather than through ChangeBudget so that a missing approval can be
        /// reported as its own "NeedApproval" code instead of "WrongStatus".
        /// </summary>
        public BudgetActionResult Adopt(int budgetId, int expectedVersion, int userId, string userName) {
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var budget = ReadBudgetById(budgetId, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                if (BudgetRules.IsConflict(expectedVersion, budget.RowVersion)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                if (budget.Status != "Proposed") { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", null); }
                // The approval check comes after the status check, so a Draft budget reports
                // "WrongStatus" even though it also has no approval.
                if (!budget.ApprovedAt.HasValue) { tx.Rollback(); return BudgetActionResult.Fail("NeedApproval", null); }
                // approved_at IS NOT NULL is checked again in SQL, so an approval cleared between
                // the read and this update makes the update hit no row.
                bool done = RunVersioned(budgetId, expectedVersion, userId, userName, @"
                    UPDATE budgets SET status = 'Adopted', adopted_by_user_id = @userId, adopted_by_name = @name, adopted_at = NOW(),
                        row_version = row_version + 1, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                    WHERE budget_id = @id AND row_version = @version AND approved_at IS NOT NULL;", tx);
                if (!done) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                WriteHistory(budgetId, null, "Adopted", string.Empty, userId, userName, null, tx);
                tx.Commit();
                return BudgetActionResult.Done("Saved", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error adopting a budget", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns a budget to "Draft" with a reason that is checked by BudgetRules.ValidateNote
        /// and stored trimmed in the history note; any approval is cleared.
        /// </summary>
        public BudgetActionResult SendBack(int budgetId, int expectedVersion, string note, int userId, string userName) {
            string noteError = BudgetRules.ValidateNote(note);
            if (noteError != null) return BudgetActionResult.Fail(noteError, null);
            return ChangeBudget(budgetId, expectedVersion, userId, userName,
                budget => BudgetRules.CanSendBack(budget.Status),
                @"
                UPDATE budgets SET status = 'Draft', row_version = row_version + 1,
                    approved_by_user_id = NULL, approved_by_name = NULL, approved_at = NULL,
                    changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                WHERE budget_id = @id AND row_version = @version;", "SentBack", note.Trim());
        }

        /// <summary>
        /// Approval of an amendment changes only its status. The line's version is still bumped so
        /// that other editors holding the line see a conflict.
        /// </summary>
        public BudgetActionResult ApproveAmendment(int lineId, int expectedVersion, int userId, string userName) {
            return ChangeAmendment(lineId, expectedVersion, userId, userName, null,
                BudgetRules.CanApproveAmendment, "Approved", "AmendmentApproved");
        }

        public BudgetActionResult AdoptAmendment(int lineId, int expectedVersion, int userId, string userName) {
            return ChangeAmendment(lineId, expectedVersion, userId, userName, null,
                BudgetRules.CanAdoptAmendment, "Adopted", "AmendmentAdopted");
        }

        /// <summary>
        /// The validated note is trimmed here and trimmed again inside ChangeAmendment before it is
        /// stored on the amendment.
        /// </summary>
        public BudgetActionResult SendBackAmendment(int lineId, int expectedVersion, string note, int userId, string userName) {
            string error = BudgetRules.ValidateNote(note);
            if (error != null) return BudgetActionResult.Fail(error, null);
            return ChangeAmendment(lineId, expectedVersion, userId, userName, note.Trim(),
                BudgetRules.CanSendBackAmendment, "SentBack", "AmendmentSentBack");
        }

        // Start or refresh this year's draft budget from last year's lines.
        public BudgetActionResult CopyLastYear(int year, decimal percentChange, int expectedVersion, int userId, string userName) {
            // EnsureBudget opens and closes the connection itself, so it must finish before this
            // method connects. It also creates the target budget and syncs its expense lines, even
            // when the copy later fails.
            int budgetId = EnsureBudget(year, userId, userName);
            if (budgetId <= 0) return BudgetActionResult.Fail("NotFound", null);
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var budget = ReadBudgetById(budgetId, tx);
                var previous = ReadBudgetByYear(year - 1, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                // An expectedVersion of 0 or less skips the version check, which allows a first
                // copy into a budget the caller has not loaded yet.
                if (expectedVersion > 0 && BudgetRules.IsConflict(expectedVersion, budget.RowVersion)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                if (budget.Status != "Draft") { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", null); }
                // Copying needs last year's budget and at least one line in it, and reports
                // "CopyNone" otherwise.
                if (previous == null) { tx.Rollback(); return BudgetActionResult.Fail("CopyNone", null); }

                var oldLines = ReadLines(previous.BudgetId, tx);
                if (oldLines.Count == 0) { tx.Rollback(); return BudgetActionResult.Fail("CopyNone", null); }
                // BudgetRules.CopyLines produces the new lines from last year's lines and
                // percentChange; this method only merges them into the current budget.
                var copies = BudgetRules.CopyLines(oldLines, percentChange);
                var existing = ReadLines(budgetId, tx);
                int copied = 0;
                foreach (var copy in copies) {
                    // Existing lines are matched by kind, then by account for expense lines or by
                    // name for income lines, so running the copy again overwrites the earlier
                    // amounts instead of adding duplicates.
                    var match = FindMatch(existing, copy);
                    if (match == null) {
                        InsertLine(budgetId, copy.Kind, copy.AccountId, copy.Name, copy.BudgetedAmount, userId, userName, tx);
                    } else {
                        // The matched line is updated without a row_version condition: inside this
                        // Draft budget, the copy replaces the amount whatever its current version
                        // is.
                        using var update = new MySqlCommand(@"
                            UPDATE budget_lines SET budgeted_amount = @amount, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW(), row_version = row_version + 1
                            WHERE line_id = @id;", MelronorConnection, tx);
                        update.Parameters.AddWithValue("@amount", copy.BudgetedAmount);
                        update.Parameters.AddWithValue("@userId", UserOrNull(userId));
                        update.Parameters.AddWithValue("@name", CleanName(userName));
                        update.Parameters.AddWithValue("@id", match.LineId);
                        update.ExecuteNonQuery();
                    }
                    // The count covers inserted and updated lines alike, and is returned as the
                    // third argument of Done.
                    copied++;
                }
                // The budget's own version is raised so that clients holding the earlier budget
                // version see a conflict after the copy.
                using (var touch = new MySqlCommand(@"
                    UPDATE budgets SET row_version = row_version + 1, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                    WHERE budget_id = @id;", MelronorConnection, tx)) {
                    touch.Parameters.AddWithValue("@userId", UserOrNull(userId));
                    touch.Parameters.AddWithValue("@name", CleanName(userName));
                    touch.Parameters.AddWithValue("@id", budgetId);
                    touch.ExecuteNonQuery();
                }
                // The percentage is written with at most two decimals, so 5 becomes "5", 2.5
                // becomes "2.5" and 3.456 becomes "3.46".
                WriteHistory(budgetId, null, "Copied", string.Empty, userId, userName, percentChange.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), tx);
                tx.Commit();
                return BudgetActionResult.Done("Saved", null, copied);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error copying last year's budget", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Records that a user is viewing a budget now. Ids of zero or below are ignored, and
        /// errors are only logged because presence is advisory.
        /// </summary>
        public void TouchPresence(int budgetId, int userId, string userName) {
            if (budgetId <= 0 || userId <= 0) return;
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try {
                using var command = new MySqlCommand(@"
                    INSERT INTO budget_presence (budget_id, user_id, user_name, last_seen)
                    VALUES (@budget, @user, @name, NOW())
                    ON DUPLICATE KEY UPDATE user_name = @name, last_seen = NOW();", MelronorConnection);
                command.Parameters.AddWithValue("@budget", budgetId);
                command.Parameters.AddWithValue("@user", userId);
                command.Parameters.AddWithValue("@name", CleanName(userName));
                command.ExecuteNonQuery();
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error recording budget presence", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns the names of other users who have the budget open; the choice of which rows
        /// count as recent is left to BudgetRules.OthersHere.
        /// </summary>
        public IReadOnlyList<string> OthersOpen(int budgetId, int selfUserId, DateTime now) {
            var rows = new List<BudgetPresenceRow>();
            // An invalid id returns before connecting, so the finally block and its disconnect
            // never run for that case.
            if (budgetId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return Array.Empty<string>();
            try {
                using var command = new MySqlCommand("SELECT user_id, user_name, last_seen FROM budget_presence WHERE budget_id = @id;", MelronorConnection);
                command.Parameters.AddWithValue("@id", budgetId);
                using var reader = command.ExecuteReader();
                while (reader.Read()) {
                    rows.Add(new BudgetPresenceRow { UserId = reader.GetInt32("user_id"), Name = ReadString(reader, "user_name"), LastSeen = reader.GetDateTime("last_seen") });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error reading budget presence", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            // Runs after the disconnect. On a read error it receives whatever rows were read
            // before the failure, which may be none.
            return BudgetRules.OthersHere(rows, selfUserId, now);
        }

        /// <summary>
        /// Sums actual spending and giving between two dates for comparison with the budget. The
        /// result has one "Expense" row per account and name, followed by one "Income" row per fund
        /// name, and an empty or partial list on failure.
        /// </summary>
        public List<BudgetActualLine> Actuals(DateTime start, DateTime end) {
            var result = new List<BudgetActualLine>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try {
                using (var expenses = new MySqlCommand(@"
                    SELECT l.AccountId, l.AccountName, SUM(l.Amount) AS Amount
                    FROM expense_request_lines l
                    INNER JOIN expense_requests r ON r.RequestId = l.RequestId
                    WHERE r.Status = 'Approved' AND r.RequestDate >= @start AND r.RequestDate <= @end
                    GROUP BY l.AccountId, l.AccountName;", MelronorConnection)) {
                    // Both bounds are cut to the date, so the range runs from the start day
                    // through the end day inclusive, as long as RequestDate holds dates without a
                    // time of day.
                    expenses.Parameters.AddWithValue("@start", start.Date);
                    expenses.Parameters.AddWithValue("@end", end.Date);
                    using var reader = expenses.ExecuteReader();
                    while (reader.Read()) {
                        result.Add(new BudgetActualLine { Kind = "Expense", AccountId = reader.GetInt32("AccountId"), Name = ReadString(reader, "AccountName"), Amount = reader.GetDecimal("Amount") });
                    }
                }
                // Income comes from gift allocations to funds dated by their batch's offering
                // date, and is grouped by fund name because income budget lines are keyed by name.
                using (var income = new MySqlCommand(@"
                    SELECT f.Name AS FundName, SUM(a.Amount) AS Amount
                    FROM offering_gift_allocations a
                    INNER JOIN offering_gifts g ON g.GiftId = a.GiftId
                    INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                    INNER JOIN offering_funds f ON f.FundId = a.FundId
                    WHERE b.OfferingDate >= @start AND b.OfferingDate <= @end
                      AND COALESCE(g.GiftStatus, '') NOT IN ('Refunded', 'Voided', 'disputed', 'lost_dispute')
                    GROUP BY f.Name;", MelronorConnection)) {
                    income.Parameters.AddWithValue("@start", start.Date);
                    income.Parameters.AddWithValue("@end", end.Date);
                    using var reader = income.ExecuteReader();
                    while (reader.Read()) {
                        // Income rows leave AccountId at its default because funds are matched to
                        // budget lines by name.
                        result.Add(new BudgetActualLine { Kind = "Income", Name = ReadString(reader, "FundName"), Amount = reader.GetDecimal("Amount") });
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error reading budget actuals", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return result;
        }

        // ---------------------------------------------------------------
        // Internals
        // ---------------------------------------------------------------

        private BudgetActionResult ChangeBudget(int budgetId, int expectedVersion, int userId, string userName,
                Func<BudgetModel, bool> allowed, string sql, string action, string note) {
            // Shared flow for budget-level status changes: read inside a transaction, check the
            // version, ask the allowed predicate, run the versioned SQL and log history. The sql
            // must use the parameter names that RunVersioned binds.
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var budget = ReadBudgetById(budgetId, tx);
                if (budget == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                // Version first, then status: a stale caller gets "Conflict" before the predicate
                // is consulted.
                if (BudgetRules.IsConflict(expectedVersion, budget.RowVersion)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                if (!allowed(budget)) { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", null); }
                // Zero rows from the versioned statement, including rows excluded by extra WHERE
                // conditions such as Approve's, count as a conflict.
                if (!RunVersioned(budgetId, expectedVersion, userId, userName, sql, tx)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", null); }
                WriteHistory(budgetId, null, action, string.Empty, userId, userName, note, tx);
                tx.Commit();
                return BudgetActionResult.Done("Saved", null, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error changing a budget", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Shared flow for moving a line's open amendment to nextStatus. Concurrency is guarded by
        /// the line's row_version, not the amendment's, so callers pass the version of the line
        /// they loaded.
        /// </summary>
        private BudgetActionResult ChangeAmendment(int lineId, int expectedVersion, int userId, string userName, string note,
                Func<string, bool> allowed, string nextStatus, string action) {
            CreateBudgetTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return BudgetActionResult.Fail("NotFound", null);
            try {
                using var tx = MelronorConnection.BeginTransaction();
                var line = ReadLine(lineId, tx);
                if (line == null) { tx.Rollback(); return BudgetActionResult.Fail("NotFound", null); }
                if (BudgetRules.IsConflict(expectedVersion, line.RowVersion)) { tx.Rollback(); AttachChildren(new List<BudgetLineModel> { line }); return BudgetActionResult.Fail("Conflict", line); }
                var amendment = ReadOpenAmendment(lineId, tx);
                // No open amendment, or a status the predicate rejects, both give "WrongStatus"
                // with the line attached.
                if (amendment == null || !allowed(amendment.Status)) { tx.Rollback(); return BudgetActionResult.Fail("WrongStatus", line); }

                // The amendment row is updated by id alone; if a later line update fails to match
                // its version, the rollback undoes this change as well.
                using (var update = new MySqlCommand(@"
                    UPDATE budget_amendments
                    SET status = @status, note = @note, actor_user_id = @userId, actor_name = @name, row_version = row_version + 1
                    WHERE amendment_id = @id;", MelronorConnection, tx)) {
                    update.Parameters.AddWithValue("@status", nextStatus);
                    update.Parameters.AddWithValue("@note", string.IsNullOrWhiteSpace(note) ? (object)DBNull.Value : note.Trim());
                    update.Parameters.AddWithValue("@userId", UserOrNull(userId));
                    update.Parameters.AddWithValue("@name", CleanName(userName));
                    update.Parameters.AddWithValue("@id", amendment.AmendmentId);
                    update.ExecuteNonQuery();
                }
                // Only adoption writes the proposed amount into the line. Once its status is
                // "Adopted" the amendment is no longer open, so the line shows no pending
                // amendment afterwards.
                if (nextStatus == "Adopted") {
                    using var apply = new MySqlCommand(@"
                        UPDATE budget_lines
                        SET budgeted_amount = @amount, row_version = row_version + 1, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                        WHERE line_id = @id AND row_version = @version;", MelronorConnection, tx);
                    apply.Parameters.AddWithValue("@amount", amendment.ProposedAmount);
                    apply.Parameters.AddWithValue("@userId", UserOrNull(userId));
                    apply.Parameters.AddWithValue("@name", CleanName(userName));
                    apply.Parameters.AddWithValue("@id", lineId);
                    apply.Parameters.AddWithValue("@version", expectedVersion);
                    // On an affected-row count other than 1 the whole transaction is rolled back,
                    // including the amendment status change above.
                    if (apply.ExecuteNonQuery() != 1) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", line); }
                } else {
                    // Non-adopting transitions still raise the line version, re-saving the stored
                    // notes, so concurrent editors notice the change.
                    if (!BumpLine(lineId, expectedVersion, userId, userName, line.Notes, tx)) { tx.Rollback(); return BudgetActionResult.Fail("Conflict", line); }
                }
                WriteHistory(line.BudgetId, lineId, action, line.Name, userId, userName, note, tx);
                tx.Commit();
                // The returned line mirrors the commit: version advanced by one and, after
                // adoption, the new amount.
                line.RowVersion = expectedVersion + 1;
                if (nextStatus == "Adopted") line.BudgetedAmount = amendment.ProposedAmount;
                return BudgetActionResult.Done("Saved", line, 0);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Error changing a budget amendment", ex); return BudgetActionResult.Fail("NotFound", null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        private bool RunVersioned(int budgetId, int expectedVersion, int userId, string userName, string sql, MySqlTransaction tx) {
            using var command = new MySqlCommand(sql, MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", budgetId);
            command.Parameters.AddWithValue("@version", expectedVersion);
            command.Parameters.AddWithValue("@userId", UserOrNull(userId));
            command.Parameters.AddWithValue("@name", CleanName(userName));
            return command.ExecuteNonQuery() == 1;
        }

        /// <summary>
        /// Keeps at most one open amendment per line: the newest open one is reused if present,
        /// otherwise a new row starts as "Proposed".
        /// </summary>
        private void UpsertAmendment(int budgetId, BudgetLineModel line, decimal proposed, int userId, string userName, MySqlTransaction tx) {
            var open = ReadOpenAmendment(line.LineId, tx);
            if (open == null) {
                using var insert = new MySqlCommand(@"
                    INSERT INTO budget_amendments (budget_id, line_id, previous_amount, proposed_amount, status, row_version, actor_user_id, actor_name, created_at)
                    VALUES (@budget, @line, @previous, @proposed, 'Proposed', 1, @userId, @name, NOW());", MelronorConnection, tx);
                insert.Parameters.AddWithValue("@budget", budgetId);
                insert.Parameters.AddWithValue("@line", line.LineId);
                // previous_amount is set only when the amendment is created, so it keeps the
                // amount the line had before any amendment, even across later edits.
                insert.Parameters.AddWithValue("@previous", line.BudgetedAmount);
                insert.Parameters.AddWithValue("@proposed", proposed);
                insert.Parameters.AddWithValue("@userId", UserOrNull(userId));
                insert.Parameters.AddWithValue("@name", CleanName(userName));
                insert.ExecuteNonQuery();
            } else {
                // A new proposal on an existing open amendment overwrites the proposed amount and
                // returns an approved amendment to "Proposed". For example, proposing 1200 and
                // then 1500 on a 1000 line leaves one row with previous 1000 and proposed 1500.
                using var update = new MySqlCommand(@"
                UPDATE budget_amendments
                SET proposed_amount = @proposed, status = 'Proposed', row_version = row_version + 1, actor_user_id = @userId, actor_name = @name
                WHERE amendment_id = @id;", MelronorConnection, tx);
                update.Parameters.AddWithValue("@proposed", proposed);
                update.Parameters.AddWithValue("@userId", UserOrNull(userId));
                update.Parameters.AddWithValue("@name", CleanName(userName));
                update.Parameters.AddWithValue("@id", open.AmendmentId);
                update.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes the amount and notes under the version guard; false means no row matched the line
        /// id and expected version.
        /// </summary>
        private bool UpdateAmount(int lineId, int expectedVersion, decimal amount, string notes, int userId, string userName, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                UPDATE budget_lines
                SET budgeted_amount = @amount, notes = @notes, row_version = row_version + 1,
                    changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                WHERE line_id = @id AND row_version = @version;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@amount", amount);
            // Blank notes are stored as NULL; other notes are trimmed.
            command.Parameters.AddWithValue("@notes", string.IsNullOrWhiteSpace(notes) ? (object)DBNull.Value : notes.Trim());
            command.Parameters.AddWithValue("@userId", UserOrNull(userId));
            command.Parameters.AddWithValue("@name", CleanName(userName));
            command.Parameters.AddWithValue("@id", lineId);
            command.Parameters.AddWithValue("@version", expectedVersion);
            return command.ExecuteNonQuery() == 1;
        }

        /// <summary>
        /// Raises the line version and rewrites notes without touching the amount, used when a
        /// change is recorded as an amendment or an amendment changes status.
        /// </summary>
        private bool BumpLine(int lineId, int expectedVersion, int userId, string userName, string notes, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                UPDATE budget_lines
                SET notes = @notes, row_version = row_version + 1, changed_by_user_id = @userId, changed_by_name = @name, changed_at = NOW()
                WHERE line_id = @id AND row_version = @version;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@notes", string.IsNullOrWhiteSpace(notes) ? (object)DBNull.Value : notes.Trim());
            command.Parameters.AddWithValue("@userId", UserOrNull(userId));
            command.Parameters.AddWithValue("@name", CleanName(userName));
            command.Parameters.AddWithValue("@id", lineId);
            command.Parameters.AddWithValue("@version", expectedVersion);
            return command.ExecuteNonQuery() == 1;
        }

        /// <summary>
        /// Only a "Proposed" budget loses its approval; for any other status the update matches
        /// nothing and the version stays as it is. When it matches, row_version rises so older
        /// budget versions held by clients become stale.
        /// </summary>
        private void ClearApproval(int budgetId, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                UPDATE budgets SET approved_by_user_id = NULL, approved_by_name = NULL, approved_at = NULL, row_version = row_version + 1
                WHERE budget_id = @id AND status = 'Proposed';", MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", budgetId);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a line at version 1 and returns its new line_id from LastInsertedId.
        /// </summary>
        private int InsertLine(int budgetId, string kind, int accountId, string name, decimal amount, int userId, string userName, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                INSERT INTO budget_lines (budget_id, line_kind, account_id, line_name, budgeted_amount, changed_by_user_id, changed_by_name, changed_at, row_version)
                VALUES (@budget, @kind, @account, @name, @amount, @userId, @user, NOW(), 1);", MelronorConnection, tx);
            command.Parameters.AddWithValue("@budget", budgetId);
            command.Parameters.AddWithValue("@kind", kind);
            // An account id of 0 or below is stored as NULL, which is how income lines are
            // inserted.
            command.Parameters.AddWithValue("@account", accountId > 0 ? (object)accountId : DBNull.Value);
            command.Parameters.AddWithValue("@name", name ?? string.Empty);
            command.Parameters.AddWithValue("@amount", amount);
            command.Parameters.AddWithValue("@userId", UserOrNull(userId));
            command.Parameters.AddWithValue("@user", CleanName(userName));
            command.ExecuteNonQuery();
            return (int)command.LastInsertedId;
        }

        /// <summary>
        /// Reports whether the budget already has an income line with this name; the match follows
        /// the line_name column's utf8mb4_unicode_ci collation, which is case-insensitive.
        /// </summary>
        private bool FundExists(int budgetId, string fund, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                SELECT COUNT(*) FROM budget_lines
                WHERE budget_id = @budget AND line_kind = 'Income' AND line_name = @name;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@budget", budgetId);
            command.Parameters.AddWithValue("@name", fund);
            // COUNT(*) always returns a row; the null fallback only guards the conversion.
            return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
        }

        /// <summary>
        /// Runs on the caller's open connection without a transaction. Missing accounts are
        /// inserted before names are refreshed, although newly inserted lines already carry the
        /// current name.
        /// </summary>
        private void SyncExpenseLines(int budgetId, string userName) {
            using (var insert = new MySqlCommand(SyncExpenseInsertSql, MelronorConnection)) {
                insert.Parameters.AddWithValue("@budget", budgetId);
                insert.Parameters.AddWithValue("@name", CleanName(userName));
                insert.ExecuteNonQuery();
            }
            using var rename = new MySqlCommand(SyncExpenseRenameSql, MelronorConnection);
            rename.Parameters.AddWithValue("@budget", budgetId);
            rename.ExecuteNonQuery();
        }

        /// <summary>
        /// Brings budget_lines.line_name and expense_accounts.Name to the same collation so the
        /// sync statements compare and copy names between the two tables consistently.
        /// </summary>
        private void AlignBudgetStringCollations() {
            AlignColumnCollation("budget_lines", "line_name", AlignBudgetLineNameSql);
            AlignColumnCollation("expense_accounts", "Name", AlignExpenseAccountNameSql);
        }

        /// <summary>
        /// Each column is handled independently, and a failed ALTER is logged without stopping the
        /// other.
        /// </summary>
        private void AlignColumnCollation(string table, string column, string alterSql) {
            // expense_accounts may not exist in this schema; a missing table is skipped instead of
            // failing the ALTER.
            if (!BudgetTableListed(table)) return;
            string collation = BudgetColumnCollation(table, column);
            // A column already on utf8mb4_unicode_ci is left alone, so the ALTER runs at most
            // until it first succeeds.
            if (string.Equals(collation, "utf8mb4_unicode_ci", StringComparison.OrdinalIgnoreCase)) return;
            try {
                using var command = new MySqlCommand(alterSql, MelronorConnection);
                command.ExecuteNonQuery();
            } catch (Exception ex) {
                SimpleFileLogger.LogError("Could not align " + table + "." + column + " to utf8mb4_unicode_ci", ex);
            }
        }

        /// <summary>
        /// DATABASE() limits the lookup to the schema the connection is currently using.
        /// </summary>
        private bool BudgetTableListed(string table) {
            using var command = new MySqlCommand("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table;", MelronorConnection);
            command.Parameters.AddWithValue("@table", table);
            return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
        }

        /// <summary>
        /// Returns an empty string when the column is missing or has no collation, which never
        /// equals the target, so the ALTER is then attempted.
        /// </summary>
        private string BudgetColumnCollation(string table, string column) {
            using var command = new MySqlCommand("SELECT COLLATION_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column;", MelronorConnection);
            command.Parameters.AddWithValue("@table", table);
            command.Parameters.AddWithValue("@column", column);
            object value = command.ExecuteScalar();
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value) ?? string.Empty;
        }

        /// <summary>
        /// Returns 0 when no budget exists for the year; the unique key on budget_year means at
        /// most one id can match.
        /// </summary>
        private int FindBudgetId(int year) {
            using var command = new MySqlCommand("SELECT budget_id FROM budgets WHERE budget_year = @year;", MelronorConnection);
            command.Parameters.AddWithValue("@year", year);
            object value = command.ExecuteScalar();
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Same query as GetSettings, but it runs on a connection the caller has already opened and
        /// does no setup or disconnect of its own.
        /// </summary>
        private BudgetSettingsModel ReadSettingsOpen() {
            var result = new BudgetSettingsModel();
            using var command = new MySqlCommand("SELECT year_kind, fiscal_start_month FROM budget_settings WHERE settings_id = 1;", MelronorConnection);
            using var reader = command.ExecuteReader();
            if (reader.Read()) {
                result.YearKind = ReadString(reader, "year_kind");
                result.FiscalStartMonth = reader.GetInt32("fiscal_start_month");
            }
            return result;
        }

        /// <summary>
        /// The transaction variant exists because MySqlConnector expects commands run while a
        /// transaction is open on the connection to carry that transaction; callers pass null only
        /// when none is active.
        /// </summary>
        private BudgetModel ReadBudgetByYear(int year, MySqlTransaction tx) {
            using var command = tx == null
                ? new MySqlCommand("SELECT * FROM budgets WHERE budget_year = @year;", MelronorConnection)
                : new MySqlCommand("SELECT * FROM budgets WHERE budget_year = @year;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@year", year);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadBudget(reader) : null;
        }

        private BudgetModel ReadBudgetById(int budgetId, MySqlTransaction tx) {
            using var command = tx == null
                ? new MySqlCommand("SELECT * FROM budgets WHERE budget_id = @id;", MelronorConnection)
                : new MySqlCommand("SELECT * FROM budgets WHERE budget_id = @id;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", budgetId);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadBudget(reader) : null;
        }

        /// <summary>
        /// Timestamps may be NULL and come back as null DateTime values. Names and status use
        /// ReadString, so NULL becomes an empty string.
        /// </summary>
        private static BudgetModel ReadBudget(MySqlDataReader reader) {
            return new BudgetModel {
                BudgetId = reader.GetInt32("budget_id"),
                Year = reader.GetInt32("budget_year"),
                YearKind = ReadString(reader, "year_kind"),
                FiscalStartMonth = reader.GetInt32("fiscal_start_month"),
                Status = ReadString(reader, "status"),
                RowVersion = reader.GetInt32("row_version"),
                ApprovedByName = ReadString(reader, "approved_by_name"),
                ApprovedAt = reader.IsDBNull(reader.GetOrdinal("approved_at")) ? (DateTime?)null : reader.GetDateTime("approved_at"),
                AdoptedByName = ReadString(reader, "adopted_by_name"),
                AdoptedAt = reader.IsDBNull(reader.GetOrdinal("adopted_at")) ? (DateTime?)null : reader.GetDateTime("adopted_at"),
                ChangedByName = ReadString(reader, "changed_by_name"),
                ChangedAt = reader.IsDBNull(reader.GetOrdinal("changed_at")) ? (DateTime?)null : reader.GetDateTime("changed_at")
            };
        }

        /// <summary>
        /// Lines come back grouped by kind ("Expense" before "Income") and then sorted by name.
        /// </summary>
        private List<BudgetLineModel> ReadLines(int budgetId, MySqlTransaction tx) {
            var result = new List<BudgetLineModel>();
            using var command = tx == null
                ? new MySqlCommand("SELECT * FROM budget_lines WHERE budget_id = @id ORDER BY line_kind, line_name;", MelronorConnection)
                : new MySqlCommand("SELECT * FROM budget_lines WHERE budget_id = @id ORDER BY line_kind, line_name;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", budgetId);
            using var reader = command.ExecuteReader();
            while (reader.Read()) result.Add(ReadLineRow(reader));
            return result;
        }

        private BudgetLineModel ReadLine(int lineId, MySqlTransaction tx) {
            using var command = tx == null
                ? new MySqlCommand("SELECT * FROM budget_lines WHERE line_id = @id;", MelronorConnection)
                : new MySqlCommand("SELECT * FROM budget_lines WHERE line_id = @id;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", lineId);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadLineRow(reader) : null;
        }

        /// <summary>
        /// A NULL account_id is read as 0, the same value InsertLine turns back into NULL.
        /// </summary>
        private static BudgetLineModel ReadLineRow(MySqlDataReader reader) {
            return new BudgetLineModel {
                LineId = reader.GetInt32("line_id"),
                BudgetId = reader.GetInt32("budget_id"),
                Kind = ReadString(reader, "line_kind"),
                AccountId = reader.IsDBNull(reader.GetOrdinal("account_id")) ? 0 : reader.GetInt32("account_id"),
                Name = ReadString(reader, "line_name"),
                BudgetedAmount = reader.GetDecimal("budgeted_amount"),
                Notes = ReadString(reader, "notes"),
                ChangedByName = ReadString(reader, "changed_by_name"),
                ChangedAt = reader.IsDBNull(reader.GetOrdinal("changed_at")) ? (DateTime?)null : reader.GetDateTime("changed_at"),
                RowVersion = reader.GetInt32("row_version")
            };
        }

        /// <summary>
        /// Fills each line's comments and open amendment with two queries in total instead of two
        /// per line. Its commands have no transaction, so it may only run when none is active, as
        /// after a rollback.
        /// </summary>
        private void AttachChildren(List<BudgetLineModel> lines) {
            if (lines.Count == 0) return;
            var byId = new Dictionary<int, BudgetLineModel>();
            foreach (var line in lines) byId[line.LineId] = line;
            // The ids are integers taken from the line models, joined into the IN list; the early
            // return above keeps the list from being empty.
            string ids = string.Join(",", byId.Keys);

            using (var comments = new MySqlCommand("SELECT * FROM budget_comments WHERE line_id IN (" + ids + ") ORDER BY created_at, comment_id;", MelronorConnection)) {
                using var reader = comments.ExecuteReader();
                while (reader.Read()) {
                    int lineId = reader.GetInt32("line_id");
                    if (byId.TryGetValue(lineId, out var line)) {
                        line.Comments.Add(new BudgetCommentModel {
                            CommentId = reader.GetInt32("comment_id"), LineId = lineId,
                            AuthorUserId = reader.IsDBNull(reader.GetOrdinal("author_user_id")) ? 0 : reader.GetInt32("author_user_id"),
                            AuthorName = ReadString(reader, "author_name"), Body = ReadString(reader, "body"),
                            CreatedAt = reader.GetDateTime("created_at")
                        });
                    }
                }
            }
            // Ascending amendment_id means a later row overwrites an earlier one for the same
            // line, so each line ends up with its newest open amendment, the same row
            // ReadOpenAmendment picks.
            using (var amendments = new MySqlCommand("SELECT * FROM budget_amendments WHERE line_id IN (" + ids + ") AND status IN ('Proposed', 'Approved') ORDER BY amendment_id;", MelronorConnection)) {
                using var reader = amendments.ExecuteReader();
                while (reader.Read()) {
                    int lineId = reader.GetInt32("line_id");
                    // Lines with no open amendment keep whatever OpenAmendment value the model
                    // already had.
                    if (byId.TryGetValue(lineId, out var line)) line.OpenAmendment = ReadAmendment(reader);
                }
            }
        }

        /// <summary>
        /// Returns the newest amendment for the line whose status is "Proposed" or "Approved", or
        /// null when there is none. The tx argument is always passed to the command.
        /// </summary>
        private BudgetAmendmentModel ReadOpenAmendment(int lineId, MySqlTransaction tx) {
            using var command = new MySqlCommand(@"
                SELECT * FROM budget_amendments
                WHERE line_id = @id AND status IN ('Proposed', 'Approved')
                ORDER BY amendment_id DESC LIMIT 1;", MelronorConnection, tx);
            command.Parameters.AddWithValue("@id", lineId);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadAmendment(reader) : null;
        }

        private static BudgetAmendmentModel ReadAmendment(MySqlDataReader reader) {
            return new BudgetAmendmentModel {
                AmendmentId = reader.GetInt32("amendment_id"),
                LineId = reader.GetInt32("line_id"),
                PreviousAmount = reader.GetDecimal("previous_amount"),
                ProposedAmount = reader.GetDecimal("proposed_amount"),
                Status = ReadString(reader, "status"),
                Note = ReadString(reader, "note"),
                RowVersion = reader.GetInt32("row_version"),
                ActorName = ReadString(reader, "actor_name"),
                CreatedAt = reader.IsDBNull(reader.GetOrdinal("created_at")) ? (DateTime?)null : reader.GetDateTime("created_at")
            };
        }

        /// <summary>
        /// History is ordered by creation time, with history_id breaking ties between entries
        /// written in the same second.
        /// </summary>
        private List<BudgetHistoryModel> ReadHistory(int budgetId) {
            var result = new List<BudgetHistoryModel>();
            using var command = new MySqlCommand(@"
                SELECT * FROM budget_history WHERE budget_id = @id ORDER BY created_at, history_id;", MelronorConnection);
            command.Parameters.AddWithValue("@id", budgetId);
            using var reader = command.ExecuteReader();
            while (reader.Read()) {
                result.Add(new BudgetHistoryModel {
                    HistoryId = reader.GetInt32("history_id"), Action = ReadString(reader, "action"),
                    LineName = ReadString(reader, "line_name"), ActorName = ReadString(reader, "actor_name"),
                    Note = ReadString(reader, "note"), CreatedAt = reader.GetDateTime("created_at")
                });
            }
            return result;
        }

        /// <summary>
        /// Appends one audit row, inside the caller's transaction when one is given, so it commits
        /// or rolls back with the change it describes.
        /// </summary>
        private void WriteHistory(int budgetId, int? lineId, string action, string lineName, int userId, string userName, string note, MySqlTransaction tx) {
            using var command = tx == null
                ? new MySqlCommand(@"
                    INSERT INTO budget_history (budget_id, line_id, action, line_name, actor_user_id, actor_name, note, created_at)
                    VALUES (@budget, @line, @action, @lineName, @userId, @name, @note, NOW());", MelronorConnection)
                : new MySqlCommand(@"
                    INSERT INTO budget_history (budget_id, line_id, action, line_name, actor_user_id, actor_name, note, created_at)
                    VALUES (@budget, @line, @action, @lineName, @userId, @name, @note, NOW());", MelronorConnection, tx);
            command.Parameters.AddWithValue("@budget", budgetId);
            // A missing or non-positive line id is stored as NULL, as for budget-level actions.
            command.Parameters.AddWithValue("@line", lineId.HasValue && lineId.Value > 0 ? (object)lineId.Value : DBNull.Value);
            command.Parameters.AddWithValue("@action", action);
            command.Parameters.AddWithValue("@lineName", lineName ?? string.Empty);
            command.Parameters.AddWithValue("@userId", UserOrNull(userId));
            command.Parameters.AddWithValue("@name", CleanName(userName));
            // Blank notes become NULL; other notes are stored as given, without trimming.
            command.Parameters.AddWithValue("@note", string.IsNullOrWhiteSpace(note) ? (object)DBNull.Value : note);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Kind must match exactly. Lines with an account match on account id alone; lines without
        /// one match by name, ignoring case. The first match in list order wins.
        /// </summary>
        private static BudgetLineModel FindMatch(List<BudgetLineModel> existing, BudgetLineModel copy) {
            foreach (var line in existing) {
                if (!string.Equals(line.Kind, copy.Kind, StringComparison.Ordinal)) continue;
                if (copy.AccountId > 0 && line.AccountId == copy.AccountId) return line;
                if (copy.AccountId <= 0 && string.Equals(line.Name, copy.Name, StringComparison.OrdinalIgnoreCase)) return line;
            }
            return null;
        }

        /// <summary>
        /// Any reader still open on the shared connection is closed first, since a connection can
        /// have only one open reader when the next command runs.
        /// </summary>
        private void Ensure(string sql) {
            CloseActiveReader(MelronorConnection);
            using var command = new MySqlCommand(sql, MelronorConnection);
            TryEnsureTable(command);
        }

        /// <summary>
        /// Ids of zero or below are stored as NULL in the *_user_id columns.
        /// </summary>
        private static object UserOrNull(int userId) { return userId > 0 ? (object)userId : DBNull.Value; }
        /// <summary>
        /// Blank or null names are stored as "Unknown", which satisfies the NOT NULL name columns;
        /// other names are trimmed.
        /// </summary>
        private static string CleanName(string name) { return string.IsNullOrWhiteSpace(name) ? "Unknown" : name.Trim(); }

        public BudgetDatabase() { }
        /// <summary>
        /// Static readonly initialisation creates the single shared instance once, when the class
        /// is first used.
        /// </summary>
        private static readonly BudgetDatabase _instance = new BudgetDatabase();

        /// <summary>
        /// Maps NULL to an empty string, so callers cannot tell a NULL column from an empty one.
        /// </summary>
        private static string ReadString(MySqlDataReader reader, string column) {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }
    }
}
