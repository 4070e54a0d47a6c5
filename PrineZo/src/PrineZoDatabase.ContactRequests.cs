/*
 * Keeps a contact_requests table and reads and writes it through the shared MelronorConnection.
 * Each public method opens that connection with ConnectToMySqlDatabase and closes it in a finally
 * block. The insert and the listing first call EnsureContactRequestsSchema, which opens and closes
 * a connection of its own, so they connect again only after it has returned. Errors are logged,
 * and the insert and listing also show an error dialog and return -1 or null instead of throwing.
 */
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Stores contact-us submissions and lists them for review.
/// </summary>
public partial class PrineZoDatabase
{
    /// <summary>
    /// Returns false when no connection opens or the table command throws. Returns true once
    /// TryEnsureTable has run the CREATE TABLE IF NOT EXISTS statement without throwing; that
    /// statement leaves an existing table as it is.
    /// </summary>
    public bool EnsureContactRequestsSchema()
    {
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return false;
        try
        {
            using var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS contact_requests (
                        request_id INT AUTO_INCREMENT PRIMARY KEY,
                        submitted_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        guest_name VARCHAR(255) NOT NULL,
                        phone VARCHAR(64) NULL,
                        email VARCHAR(255) NULL,
                        topic VARCHAR(64) NOT NULL,
                        message TEXT NOT NULL,
                        reviewed TINYINT(1) NOT NULL DEFAULT 0,
                        reviewed_at DATETIME NULL,
                        reviewed_by VARCHAR(255) NULL
                    );", MelronorConnection);
            TryEnsureTable(command);
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Create contact_requests table in database Error", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Stores one contact submission and returns its database id (-1 on failure).</summary>
    public int AddContactRequest(string? guestName, string? phone, string? email, string? topic, string? message)
    {
        // The schema check runs before this method connects, because the check closes the shared
        // connection in its own finally block.
        if (!EnsureContactRequestsSchema())
            return -1;
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return -1;
        try
        {
            using var command = new MySqlCommand(@"
                    INSERT INTO contact_requests (
                        submitted_at, guest_name, phone, email, topic, message, reviewed
                    ) VALUES (
                        CURRENT_TIMESTAMP, @guestName, @phone, @email, @topic, @message, 0
                    );", MelronorConnection);
            // The lengths passed here match the column widths in the table definition: 255 for the
            // name and 64 for the topic. The message gets 8000 and is stored in a TEXT column.
            command.Parameters.AddWithValue("@guestName", Limit(guestName, 255));
            // Phone and email go through NullIfBlank because they are the only nullable input
            // columns; name, topic and message are NOT NULL.
            command.Parameters.AddWithValue("@phone", NullIfBlank(phone, 64));
            command.Parameters.AddWithValue("@email", NullIfBlank(email, 255));
            command.Parameters.AddWithValue("@topic", Limit(topic, 64));
            command.Parameters.AddWithValue("@message", Limit(message, 8000));
            command.ExecuteNonQuery();
            // LastInsertedId is the id from the insert just run on this command; it comes back as
            // a long and is narrowed to int.
            return (int)command.LastInsertedId;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Error saving contact request", ex);
            OwnedDialog.ShowMessage("Error saving contact request: " + ex.Message, "Database Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return -1;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Returns null when the schema check, the connection or the query fails. Returns an empty list
    /// when no rows match, so callers can tell a failure from nothing to review.
    /// </summary>
    public List<ContactRequest>? GetContactRequests(bool includeReviewed)
    {
        if (!EnsureContactRequestsSchema())
            return null;
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return null;
        var rows = new List<ContactRequest>();
        try
        {
            // With reviewed rows included, reviewed ASC puts unreviewed rows (0) before reviewed
            // ones (1), each part newest first. Without them, only rows with reviewed = 0 are
            // returned.
            string sql = includeReviewed
                ? @"SELECT request_id, submitted_at, guest_name, phone, email, topic, message, reviewed, reviewed_at, reviewed_by
                        FROM contact_requests
                        ORDER BY reviewed ASC, submitted_at DESC;"
                : @"SELECT request_id, submitted_at, guest_name, phone, email, topic, message, reviewed, reviewed_at, reviewed_by
                        FROM contact_requests
                        WHERE reviewed = 0
                        ORDER BY submitted_at DESC;";
            using var command = new MySqlCommand(sql, MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                rows.Add(ReadContactRequest(reader));
            return rows;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Error reading contact requests", ex);
            OwnedDialog.ShowMessage("Error reading contact requests: " + ex.Message, "Database Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }
}
