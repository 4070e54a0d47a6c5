/*
 * Stores short text notes keyed by a slide and a line within that slide in one MySQL table, and
 * serves them through one shared instance. Read and Save first call CreateTable, which connects,
 * ensures the table exists and disconnects. Only then do they open their own connection, which a
 * finally block closes. Failures are logged and returned as an empty map or false rather than
 * thrown, and no dialog is shown.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public class AnnouncementSlideNotesDatabase : PrineZoDatabase
    {
        public const string ChurchContact = "church-contact";
        public const string Nursery = "nursery";
        public const string Security = "security";
        public const string Deacon = "deacon";
        public const string Trustees = "trustees";
        public const string Staff = "staff";
        public const string ScreenshotLine = "screenshot";

        /// <summary>
        /// The composite primary key allows one note per line per slide, and the ON DUPLICATE KEY
        /// UPDATE in Save relies on it to overwrite a note instead of adding a row; slide keys must
        /// fit in 40 characters and line keys in 80.
        /// </summary>
        public const string CreateTableSql = @"
            CREATE TABLE IF NOT EXISTS announcement_slide_notes (
                slide_key VARCHAR(40) NOT NULL,
                line_key VARCHAR(80) NOT NULL,
                note_text VARCHAR(1000) NOT NULL,
                PRIMARY KEY (slide_key, line_key)
            )";

        /// <summary>
        /// Created once when the class is first used; Instance returns this same object every time.
        /// </summary>
        private static readonly AnnouncementSlideNotesDatabase _instance = new AnnouncementSlideNotesDatabase();

        public static AnnouncementSlideNotesDatabase Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Does nothing if the connection cannot be opened; SQL errors are only logged, and the
        /// connection is closed either way.
        /// </summary>
        public void CreateTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(CreateTableSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating announcement_slide_notes", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns a map from line key to note for one slide, which is empty for a blank key, a
        /// failed connection or a read error, so an empty map alone does not tell an error from a
        /// slide with no notes.
        /// </summary>
        public Dictionary<string, string> Read(string slideKey)
        {
            // Ordinal comparison keeps keys case-sensitive, so "Nursery" and "nursery" would be
            // separate entries.
            Dictionary<string, string> notes = new Dictionary<string, string>(StringComparer.Ordinal);
            if (string.IsNullOrWhiteSpace(slideKey))
            {
                return notes;
            }

            // Runs before connecting because CreateTable opens and closes its own connection.
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return notes;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT line_key, note_text FROM announcement_slide_notes WHERE slide_key = @slideKey;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@slideKey", slideKey);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string lineKey = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                            string noteText = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            // Rows with an empty or NULL line key are dropped, since they cannot
                            // serve as a lookup key.
                            if (lineKey.Length > 0)
                            {
                                notes[lineKey] = noteText ?? string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading announcement slide notes", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return notes;
        }

        /// <summary>
        /// Writes, replaces or removes one note; returns false for a blank slide or line key, a
        /// failed connection or a database error, and true otherwise.
        /// </summary>
        public bool Save(string slideKey, string lineKey, string noteText)
        {
            if (string.IsNullOrWhiteSpace(slideKey) || string.IsNullOrWhiteSpace(lineKey))
            {
                return false;
            }

            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // A null note counts as empty, and surrounding whitespace is removed before the
                // length is measured.
                string trimmedNote = (noteText ?? string.Empty).Trim();
                // Cut to the column width: a 1,200-character note keeps only its first 1,000
                // characters.
                if (trimmedNote.Length > 1000)
                {
                    trimmedNote = trimmedNote.Substring(0, 1000);
                }

                // A note that is empty after trimming deletes the row, and this still returns true
                // when no row existed.
                if (trimmedNote.Length == 0)
                {
                    using (MySqlCommand remove = new MySqlCommand(
                        "DELETE FROM announcement_slide_notes WHERE slide_key = @slideKey AND line_key = @lineKey;",
                        MelronorConnection))
                    {
                        remove.Parameters.AddWithValue("@slideKey", slideKey);
                        remove.Parameters.AddWithValue("@lineKey", lineKey);
                        remove.ExecuteNonQuery();
                        return true;
                    }
                }

                using (MySqlCommand upsert = new MySqlCommand(@"
                    INSERT INTO announcement_slide_notes (slide_key, line_key, note_text)
                    VALUES (@slideKey, @lineKey, @noteText)
                    ON DUPLICATE KEY UPDATE note_text = @noteText;",
                    MelronorConnection))
                {
                    upsert.Parameters.AddWithValue("@slideKey", slideKey);
                    upsert.Parameters.AddWithValue("@lineKey", lineKey);
                    upsert.Parameters.AddWithValue("@noteText", trimmedNote);
                    upsert.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving an announcement slide note", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
