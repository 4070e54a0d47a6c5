/*
 * Keeps a shared media library in MySQL: pictures stored as blobs or as references to external
 * locations, tags, a staging inbox, saved tag collections and per-item usage rights. Most public
 * methods first run EnsureSchema, which creates or upgrades the tables once and records that in
 * SchemaMemory, then open the inherited connection, run their commands and disconnect in a finally
 * block. Each connecting helper closes the connection when it ends, so such helpers are called one
 * after another, as Search does before AttachTags. Item writes and their tags share one
 * transaction through ReplaceTags, and reads drop items whose tags RestrictedDocumentRules
 * reserves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Stores pictures on the server so every media computer shares one library.
    /// </summary>
    public class MediaLibraryDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Built once when the class is first used; Instance always hands back this same object, so
        /// every caller works through one instance and one set of SchemaMemory flags.
        /// </summary>
        private static readonly MediaLibraryDatabase _instance = new MediaLibraryDatabase();

        public static MediaLibraryDatabase Instance => _instance;

        /// <summary>
        /// Makes sure the tables and new columns exist on the church database.
        /// </summary>
        public bool EnsureSchema()
        {
            // SchemaMemory is given the current connection string before its ready flag is read;
            // the ready flag and the remembered tables used below live in SchemaMemory, not in
            // this object.
            SchemaMemory.NoteConnectionString(ConnectionAuthorization);
            // Fast path: once a full pass has succeeded, no tables are created or altered again
            // and only the rights table check runs, which connects only when MediaLibrarySchema
            // says that table is still needed.
            if (SchemaMemory.MediaLibraryReady)
            {
                return EnsureRightsStored();
            }

            // A failed connection returns false before any flag is set, so the next call tries the
            // whole schema pass again from the start.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Every CREATE here uses IF NOT EXISTS, so on an existing database these
                // statements change nothing and the column checks further down do the upgrading.
                // image_data is nullable because reference rows written by AddReference keep only
                // a thumbnail, and storage_kind defaults to 'Database', the value UpdatePixels
                // requires before it will overwrite pixels.
                const string createItems = @"
                    CREATE TABLE IF NOT EXISTS media_items (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        title VARCHAR(255) NOT NULL,
                        kind VARCHAR(20) NOT NULL,
                        file_name VARCHAR(255) NOT NULL,
                        mime_type VARCHAR(100) NOT NULL,
                        width INT NOT NULL DEFAULT 0,
                        height INT NOT NULL DEFAULT 0,
                        file_size BIGINT NOT NULL DEFAULT 0,
                        duration_seconds INT NULL,
                        storage_kind VARCHAR(20) NOT NULL DEFAULT 'Database',
                        storage_location VARCHAR(2048) NULL,
                        source VARCHAR(20) NOT NULL DEFAULT 'File',
                        source_url VARCHAR(2048) NULL,
                        image_data MEDIUMBLOB NULL,
                        thumbnail MEDIUMBLOB NULL,
                        uploaded_by VARCHAR(100) NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME NULL,
                        notes TEXT NULL,
                        KEY idx_media_items_kind (kind),
                        KEY idx_media_items_title (title)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

                using (var create = new MySqlCommand(createItems, MelronorConnection))
                {
                    create.ExecuteNonQuery();
                }

                // Tag names are unique, which ReplaceTags relies on: inserting an existing name
                // hits this key, and the upsert there gets the existing id back instead of
                // creating a second row.
                const string createTags = @"
                    CREATE TABLE IF NOT EXISTS media_tags (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        name VARCHAR(100) NOT NULL,
                        UNIQUE KEY uk_media_tag_name (name)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

                using (var create = new MySqlCommand(createTags, MelronorConnection))
                {
                    create.ExecuteNonQuery();
                }

                // Must be created after media_items and media_tags because both foreign keys point
                // at them. The composite primary key stops one tag being linked twice to the same
                // item, and ON DELETE CASCADE removes links when an item or tag row is deleted,
                // which is why Delete only removes from media_items and then clears tags left
                // without links.
                const string createLinks = @"
                    CREATE TABLE IF NOT EXISTS media_item_tags (
                        media_item_id INT NOT NULL,
                        media_tag_id INT NOT NULL,
                        PRIMARY KEY (media_item_id, media_tag_id),
                        KEY idx_media_item_tags_tag (media_tag_id),
                        CONSTRAINT fk_media_item_tags_item FOREIGN KEY (media_item_id) REFERENCES media_items(id) ON DELETE CASCADE,
                        CONSTRAINT fk_media_item_tags_tag FOREIGN KEY (media_tag_id) REFERENCES media_tags(id) ON DELETE CASCADE
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

                using (var create = new MySqlCommand(createLinks, MelronorConnection))
                {
                    create.ExecuteNonQuery();
                }

                // Inbox rows carry the same media columns as media_items so AcceptInbox can copy
                // them straight across; the differences are submitted_by instead of uploaded_by,
                // no updated_at, and tags kept as plain text rather than through the link tables.
                const string createInbox = @"
                    CREATE TABLE IF NOT EXISTS media_inbox (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        title VARCHAR(255) NOT NULL,
                        kind VARCHAR(20) NOT NULL,
                        file_name VARCHAR(255) NOT NULL,
                        mime_type VARCHAR(100) NOT NULL,
                        width INT NOT NULL DEFAULT 0,
                        height INT NOT NULL DEFAULT 0,
                        file_size BIGINT NOT NULL DEFAULT 0,
                        duration_seconds INT NULL,
                        storage_kind VARCHAR(20) NOT NULL DEFAULT 'Database',
                        storage_location VARCHAR(2048) NULL,
                        source VARCHAR(20) NOT NULL DEFAULT 'File',
                        source_url VARCHAR(2048) NULL,
                        image_data MEDIUMBLOB NULL,
                        thumbnail MEDIUMBLOB NULL,
                        submitted_by VARCHAR(100) NULL,
                        notes TEXT NULL,
                        tags VARCHAR(500) NOT NULL DEFAULT '',
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        KEY idx_media_inbox_created (created_at)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

                using (var create = new MySqlCommand(createInbox, MelronorConnection))
                {
                    create.ExecuteNonQuery();
                }

                // Older installs had no video columns. Adding them is safe to repeat.
                EnsureColumn("duration_seconds", "INT NULL");
                // Each EnsureColumn call checks information_schema first, so on a table just
                // created above it finds the column and returns without altering anything.
                EnsureColumn("storage_kind", "VARCHAR(20) NOT NULL DEFAULT 'Database'");
                EnsureColumn("storage_location", "VARCHAR(2048) NULL");
                EnsureColumn("source", "VARCHAR(20) NOT NULL DEFAULT 'File'");
                EnsureColumn("source_url", "VARCHAR(2048) NULL");
                // The inbox tags column goes through a separate helper because EnsureColumn only
                // ever looks at media_items.
                EnsureInboxColumn("tags", "VARCHAR(500) NOT NULL DEFAULT ''");
                // Collections and rights are set up on the same open connection; remembering
                // media_rights right after lets EnsureRightsStored skip its own connection on
                // later calls.
                EnsureCollections();
                EnsureRights();
                SchemaMemory.RememberTable("media_rights");

                // URL videos are stored as URLs now. Rows saved before that stay marked as computer files.
                const string fixUrl = "UPDATE media_items SET source = 'Url' WHERE storage_kind = 'Url' AND source = 'File';";
                // Runs on every full pass; the WHERE clause only matches rows still marked 'File'
                // under Url storage, so once they are converted it updates nothing.
                using (var fix = new MySqlCommand(fixUrl, MelronorConnection))
                {
                    fix.ExecuteNonQuery();
                }

                // Some churches stored pictures as long text. Binary storage needs MEDIUMBLOB.
                const string image = "ALTER TABLE media_items MODIFY COLUMN image_data MEDIUMBLOB NULL;";
                // Reapplied on every full pass whether or not the column is already MEDIUMBLOB,
                // which holds binary values of up to 16 MB.
                using (var alter = new MySqlCommand(image, MelronorConnection))
                {
                    alter.ExecuteNonQuery();
                }

                // The ready flag is set only after every statement above has succeeded; any
                // exception skips it, so the next call repeats the whole pass.
                SchemaMemory.RememberMediaLibrary();
                return true;
            }
            catch (Exception ex)
            {
                // Schema errors are logged and reported only as false to the caller.
                SimpleFileLogger.LogError("Error creating media library tables", ex);
                return false;
            }
            finally
            {
                // Disconnects on both the success and the failure path, so callers can open their
                // own connection right after EnsureSchema returns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Loads what the Media page shows first: pictures, collections, inbox count and the first picture.
        /// </summary>
        public MediaLibraryBrowse LoadBrowse()
        {
            // Each of these four calls opens and closes its own connection in turn. An empty text
            // with "All" is how Search returns the whole library, and collections still come back
            // when Search fails, since ListCollections always includes MediaCollection.All.
            var items = Search("", "All", out string error);
            var collections = ListCollections();
            int inboxCount = CountInbox();
            MediaItem first = null;

            // Search leaves ImageData empty to keep the list light, so the first item is fetched
            // again through Get for its full image and rights. Get can still return null, and
            // First then stays null.
            if (string.IsNullOrEmpty(error) && items.Count > 0)
            {
                first = Get(items[0].Id);
            }

            return new MediaLibraryBrowse
            {
                Items = items,
                Collections = collections,
                InboxCount = inboxCount,
                Error = error,
                First = first
            };
        }

        /// <summary>
        /// Finds pictures. Leave text empty and kind as All to show every picture.
        /// </summary>
        public IReadOnlyList<MediaItem> Search(string text, string kind, out string error)
        {
            // Every failure path returns a non-null empty list with the same message, so callers
            // check error rather than testing for null.
            error = "";
            var result = new List<MediaItem>();

            if (!EnsureSchema())
            {
                error = "The media library could not be opened.";
                return result;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = "The media library could not be opened.";
                return result;
            }

            try
            {
                // A null search text becomes an empty string. The SQL treats an empty @kind as no
                // kind filter and an empty @q as no text filter, so text null with kind "All"
                // matches every row as long as MediaKinds.Filter yields an empty string for "All".
                string query = (text ?? "").Trim();
                string kindFilter = MediaKinds.Filter(kind);

                // One LIKE pattern is tested against the title and, through the subquery, against
                // every tag name on the item, so a word found only in a tag still returns the item
                // once. The verbatim C# string puts two backslashes into the SQL literal, which
                // MySQL reads as one backslash escape character. Rows sort by title, then id, so
                // equal titles keep a stable order, and image_data is left out of the selected
                // columns.
                const string sql = @"
                    SELECT id, title, kind, file_name, mime_type, width, height, file_size,
                           duration_seconds, storage_kind, storage_location, source, source_url,
                           thumbnail, uploaded_by, created_at, updated_at, notes
                    FROM media_items
                    WHERE (@kind = '' OR kind = @kind)
                      AND (
                            @q = ''
                            OR title LIKE @like ESCAPE '\\'
                            OR id IN (
                                SELECT it.media_item_id
                                FROM media_item_tags it
                                INNER JOIN media_tags t ON t.id = it.media_tag_id
                                WHERE t.name LIKE @like ESCAPE '\\'
                            )
                          )
                    ORDER BY title, id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@kind", kindFilter);
                    command.Parameters.AddWithValue("@q", query);
                    command.Parameters.AddWithValue("@like", MediaImagePrep.ContainsPattern(query));

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // includeImage must stay false here, because the query above does not
                            // select image_data and ReadItem would fail looking up that column.
                            result.Add(ReadItem(reader, includeImage: false));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error searching the media library", ex);
                error = "The media library could not be opened.";
                // Rows read before an error are dropped, so callers see either the full result or
                // an empty list, never a partial one.
                result.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Tags are attached only after the connection above is closed, because AttachTags
            // opens its own. Reserved-item filtering runs after that so it can see the tags it
            // checks.
            if (result.Count > 0 && string.IsNullOrEmpty(error))
            {
                AttachTags(result);
                RestrictedDocumentRules.RemoveReserved(result);
            }

            return result;
        }

        /// <summary>
        /// One picture with its full image, for preview or sending to the screen.
        /// </summary>
        public MediaItem Get(int id)
        {
            // An id of zero or below returns null without touching the database; the schema check
            // and the connection happen only for positive ids.
            if (id <= 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            MediaItem item = null;

            try
            {
                const string sql = @"
                    SELECT id, title, kind, file_name, mime_type, width, height, file_size,
                           duration_seconds, storage_kind, storage_location, source, source_url,
                           image_data, thumbnail, uploaded_by, created_at, updated_at, notes
                    FROM media_items
                    WHERE id = @id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            item = ReadItem(reader, includeImage: true);
                        }
                    }

                    // The rights query runs after the item reader has been disposed, because a
                    // MySQL connection allows only one open data reader at a time.
                    if (item != null)
                    {
                        try
                        {
                            // media_item_id is the primary key of media_rights, yet every matching
                            // row is read and reduced by MediaRightsRead.Latest through
                            // ReadLatestRights.
                            const string rightsSql = @"
                            SELECT license, credit, people_shown, minor_shown, release_on_file, allowed_uses, expires_on
                            FROM media_rights WHERE media_item_id = @id;";

                            using (var rights = new MySqlCommand(rightsSql, MelronorConnection))
                            {
                                rights.Parameters.AddWithValue("@id", id);
                                using (var reader = rights.ExecuteReader())
                                {
                                    MediaRights saved = ReadLatestRights(reader);
                                    // With no rights row, item.Rights keeps whatever value a new
                                    // MediaItem starts with.
                                    if (saved != null)
                                    {
                                        item.Rights = saved;
                                    }
                                }
                            }
                        }
                        catch (Exception rightsError)
                        {
                            // A detail view without a rights row is still usable.
                            SimpleFileLogger.LogError(
                                "Error reading rights for media item " + id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                rightsError);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading a media library picture", ex);
                // An error anywhere in the main read discards the item, even when its row was
                // already read successfully.
                item = null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            if (item == null)
            {
                return null;
            }

            // AttachTags works on a list and may swap the entry for a copy made by WithTags, so
            // the result is read from tagged[0] rather than from item. An item carrying a reserved
            // tag is reported as null, exactly like a missing id.
            var tagged = new List<MediaItem> { item };
            AttachTags(tagged);
            return RestrictedDocumentRules.HasReservedTag(tagged[0].Tags) ? null : tagged[0];
        }

        /// <summary>
        /// Saves one picture and its resized display and thumbnail images.
        /// </summary>
        public int Add(
            PreparedMediaImage image,
            string kind,
            string uploadedBy,
            string notes,
            IReadOnlyList<string> tags,
            string source = null,
            string sourceUrl = null)
        {
            // Tag rules are checked before any database work: at least one tag is required and
            // reserved tags are refused, both giving the same -1 as a database failure.
            if (!MediaTagText.HasAny(tags) || RestrictedDocumentRules.HasReservedTag(tags))
            {
                return -1;
            }

            // -1 also covers a null or empty image and a failed schema or connection step.
            if (image == null || image.ImageData.Length == 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            MySqlTransaction transaction = null;

            try
            {
                // The item row and its tag links share this transaction; if ReplaceTags throws,
                // for example because the tags parse to nothing, the catch rolls back and no
                // untagged item is left behind.
                transaction = MelronorConnection.BeginTransaction();

                // Pictures keep their bytes in the row, so storage_location and duration_seconds
                // are NULL and storage_kind is the literal 'Database' that UpdatePixels later
                // matches on.
                const string insert = @"
                    INSERT INTO media_items (
                        title, kind, file_name, mime_type, width, height, file_size,
                        duration_seconds, storage_kind, storage_location, source, source_url,
                        image_data, thumbnail, uploaded_by, created_at, notes
                    ) VALUES (
                        @title, @kind, @fileName, @mime, @width, @height, @fileSize,
                        NULL, @storageKind, NULL, @source, @sourceUrl,
                        @image, @thumbnail, @uploadedBy, CURRENT_TIMESTAMP, @notes
                    );";

                int id;
                using (var command = new MySqlCommand(insert, MelronorConnection, transaction))
                {
                    // TrimTo cuts each text to its column width so an over-long value is shortened
                    // instead of failing the insert; a 300-character title is stored as its first
                    // 255 characters.
                    command.Parameters.AddWithValue("@title", TrimTo(image.Title, 255));
                    command.Parameters.AddWithValue("@kind", MediaKinds.Normalize(kind));
                    command.Parameters.AddWithValue("@fileName", TrimTo(image.FileName, 255));
                    command.Parameters.AddWithValue("@mime", TrimTo(image.MimeType, 100));
                    command.Parameters.AddWithValue("@width", image.Width);
                    command.Parameters.AddWithValue("@height", image.Height);
                    // file_size records the length of the image bytes actually stored in the row.
                    command.Parameters.AddWithValue("@fileSize", (long)image.ImageData.Length);
                    command.Parameters.AddWithValue("@storageKind", "Database");
                    command.Parameters.AddWithValue("@source", MediaSources.Normalize(source));
                    command.Parameters.AddWithValue("@sourceUrl", SourceUrlOrNull(sourceUrl));
                    // The blob parameters are typed MediumBlob explicitly. An empty thumbnail is
                    // stored as NULL, which SaveThumbnail later treats as a row with no preview.
                    command.Parameters.Add("@image", MySqlDbType.MediumBlob).Value = image.ImageData;
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value =
                        image.Thumbnail.Length > 0 ? (object)image.Thumbnail : DBNull.Value;
                    command.Parameters.AddWithValue("@uploadedBy", TrimTo(uploadedBy, 100));
                    command.Parameters.AddWithValue("@notes", notes ?? "");

                    command.ExecuteNonQuery();
                    // LastInsertedId is a long; the cast fits because media_items.id is an INT
                    // column.
                    id = (int)command.LastInsertedId;
                }

                // Runs on the same transaction, and the commit follows only once every tag link is
                // written.
                ReplaceTags(id, tags, transaction);
                transaction.Commit();
                return id;
            }
            catch (Exception ex)
            {
                // transaction is still null if BeginTransaction itself threw, and TryRollback
                // accepts that.
                TryRollback(transaction);
                SimpleFileLogger.LogError("Error adding a media library picture", ex);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Links a picture or video that already lives in Drive, OneDrive, WebDAV, or FTP.
        /// </summary>
        public int AddReference(
            PreparedMediaReference reference,
            string kind,
            string uploadedBy,
            string notes,
            IReadOnlyList<string> tags,
            string source = null,
            string sourceUrl = null)
        {
            if (!MediaTagText.HasAny(tags) || RestrictedDocumentRules.HasReservedTag(tags))
            {
                return -1;
            }

            // A reference must name an external storage kind and a non-blank location; otherwise
            // -1 is returned before the schema step runs.
            if (reference == null
                || !MediaStorage.IsExternal(reference.StorageKind)
                || string.IsNullOrWhiteSpace(reference.StorageLocation)
                || !EnsureSchema()
                || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            MySqlTransaction transaction = null;

            try
            {
                transaction = MelronorConnection.BeginTransaction();

                // Only metadata and the thumbnail are stored: width and height are fixed at 0 and
                // image_data is NULL, since the media itself stays at storage_location.
                const string insert = @"
                    INSERT INTO media_items (
                        title, kind, file_name, mime_type, width, height, file_size,
                        duration_seconds, storage_kind, storage_location, source, source_url,
                        image_data, thumbnail, uploaded_by, created_at, notes
                    ) VALUES (
                        @title, @kind, @fileName, @mime, 0, 0, @fileSize,
                        @duration, @storageKind, @storageLocation, @source, @sourceUrl,
                        NULL, @thumbnail, @uploadedBy, CURRENT_TIMESTAMP, @notes
                    );";

                int id;
                using (var command = new MySqlCommand(insert, MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@title", TrimTo(reference.Title, 255));
                    command.Parameters.AddWithValue("@kind", MediaKinds.Normalize(kind));
                    command.Parameters.AddWithValue("@fileName", TrimTo(reference.FileName, 255));
                    command.Parameters.AddWithValue("@mime", TrimTo(reference.MimeType, 100));
                    // A negative size is stored as 0, matching the column default.
                    command.Parameters.AddWithValue("@fileSize", reference.FileSize < 0 ? 0 : reference.FileSize);
                    command.Parameters.AddWithValue("@duration",
                        reference.DurationSeconds.HasValue ? (object)reference.DurationSeconds.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@storageKind", MediaStorage.Normalize(reference.StorageKind));
                    command.Parameters.AddWithValue("@storageLocation", TrimTo(reference.StorageLocation, 2048));
                    // With no source from the caller, the source follows the storage kind: Url
                    // storage gives "Url" and every other kind gives "File". A source that is
                    // given is only normalized.
                    var rowSource = string.IsNullOrWhiteSpace(source)
                        ? (MediaStorage.Normalize(reference.StorageKind) == "Url" ? "Url" : "File")
                        : MediaSources.Normalize(source);
                    // A blank sourceUrl on a Url row falls back to StorageLocation, so such rows
                    // carry their address in source_url; for storage kind Url, location L and both
                    // optional arguments null, the row gets source "Url" and source_url L.
                    // SourceUrlOrNull then turns any remaining blank value into NULL.
                    var rowUrl = string.IsNullOrWhiteSpace(sourceUrl)
                        && rowSource == "Url"
                        ? reference.StorageLocation
                        : sourceUrl;
                    command.Parameters.AddWithValue("@source", rowSource);
                    command.Parameters.AddWithValue("@sourceUrl", SourceUrlOrNull(rowUrl));
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value =
                        reference.Thumbnail.Length > 0 ? (object)reference.Thumbnail : DBNull.Value;
                    command.Parameters.AddWithValue("@uploadedBy", TrimTo(uploadedBy, 100));
                    command.Parameters.AddWithValue("@notes", notes ?? "");

                    command.ExecuteNonQuery();
                    id = (int)command.LastInsertedId;
                }

                ReplaceTags(id, tags, transaction);
                transaction.Commit();
                return id;
            }
            catch (Exception ex)
            {
                TryRollback(transaction);
                SimpleFileLogger.LogError("Error adding a media library video", ex);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves title, kind, and tags.
        /// </summary>
        public bool UpdateDetails(int id, string title, string kind, string notes, IReadOnlyList<string> tags)
        {
            // Same tag rules as Add, checked before the id and title are even looked at.
            if (!MediaTagText.HasAny(tags) || RestrictedDocumentRules.HasReservedTag(tags))
            {
                return false;
            }

            // A blank title is refused; the stored title is trimmed and then cut to 255
            // characters.
            if (id <= 0 || string.IsNullOrWhiteSpace(title) || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            MySqlTransaction transaction = null;

            try
            {
                transaction = MelronorConnection.BeginTransaction();

                const string update = @"
                    UPDATE media_items
                    SET title = @title, kind = @kind, notes = @notes, updated_at = CURRENT_TIMESTAMP
                    WHERE id = @id;";

                using (var command = new MySqlCommand(update, MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@title", TrimTo(title.Trim(), 255));
                    command.Parameters.AddWithValue("@kind", MediaKinds.Normalize(kind));
                    command.Parameters.AddWithValue("@notes", notes ?? "");
                    command.Parameters.AddWithValue("@id", id);

                    // Zero affected rows can mean a missing row or values that already matched,
                    // depending on how the connection counts rows. The existence check inside the
                    // same transaction separates the two, so only an id with no row rolls back and
                    // returns false; an unchanged row still has its tags replaced.
                    if (command.ExecuteNonQuery() == 0 && !MediaItemExists(id, transaction))
                    {
                        TryRollback(transaction);
                        return false;
                    }
                }

                // Tags are rewritten on every successful update, even when title, kind and notes
                // did not change.
                ReplaceTags(id, tags, transaction);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                TryRollback(transaction);
                SimpleFileLogger.LogError("Error updating a media library picture", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Rotates or flips a picture already saved in the church database.
        /// </summary>
        public bool UpdatePixels(int id, byte[] imageData, int width, int height, byte[] thumbnail, string mimeType)
        {
            // Only the pixels and the fields derived from them change; title, kind, tags and
            // rights stay as they are.
            if (id <= 0 || imageData == null || imageData.Length == 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The storage_kind condition limits the change to pictures whose bytes live in the
                // row, so for a reference item no row matches and false is returned. file_size is
                // recomputed from the new bytes.
                const string sql = @"
                    UPDATE media_items
                    SET image_data = @image, thumbnail = @thumbnail, width = @width, height = @height,
                        file_size = @fileSize, mime_type = @mime, updated_at = CURRENT_TIMESTAMP
                    WHERE id = @id AND storage_kind = 'Database';";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.Add("@image", MySqlDbType.MediumBlob).Value = imageData;
                    // A null or empty thumbnail clears the stored preview to NULL rather than
                    // keeping the old one.
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value =
                        thumbnail != null && thumbnail.Length > 0 ? (object)thumbnail : DBNull.Value;
                    command.Parameters.AddWithValue("@width", width);
                    command.Parameters.AddWithValue("@height", height);
                    command.Parameters.AddWithValue("@fileSize", (long)imageData.Length);
                    command.Parameters.AddWithValue("@mime", TrimTo(mimeType, 100));
                    command.Parameters.AddWithValue("@id", id);

                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error turning a media library picture", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Replaces the small preview image for a library picture or video.
        /// </summary>
        public bool ReplaceThumbnail(int id, byte[] thumbnail)
        {
            // Unlike SaveThumbnail, this overwrites any existing preview and applies to every
            // storage kind; false comes back when no row is reported changed or on an error.
            if (id <= 0 || thumbnail == null || thumbnail.Length == 0 || !EnsureSchema()
                || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string sql = @"
                    UPDATE media_items
                    SET thumbnail = @thumbnail
                    WHERE id = @id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value = thumbnail;
                    command.Parameters.AddWithValue("@id", id);

                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error replacing a media library thumbnail", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves a preview only when the row does not have one yet (older library rows).
        /// </summary>
        public bool SaveThumbnail(int id, byte[] thumbnail)
        {
            if (id <= 0 || thumbnail == null || thumbnail.Length == 0 || !EnsureSchema()
                || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Fills in a preview only where the row has none, either NULL or a zero-length
                // blob; for a row that already has a thumbnail nothing changes and false is
                // returned, so false here does not by itself mean an error.
                const string sql = @"
                    UPDATE media_items
                    SET thumbnail = @thumbnail
                    WHERE id = @id AND (thumbnail IS NULL OR OCTET_LENGTH(thumbnail) = 0);";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value = thumbnail;
                    command.Parameters.AddWithValue("@id", id);

                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving a media library thumbnail", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes a picture and its tags from the library.
        /// </summary>
        public bool Delete(int id)
        {
            // Same guard as Get: ids of zero or below return false without touching the database.
            if (id <= 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            // Declared outside the try so the finally block can raise the change event only after
            // a row was really removed and the connection is closed.
            var deleted = false;

            try
            {
                // Deleting the item row lets ON DELETE CASCADE remove its tag links, so no
                // separate link delete is needed.
                const string remove = "DELETE FROM media_items WHERE id = @id;";

                using (var command = new MySqlCommand(remove, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    deleted = command.ExecuteNonQuery() > 0;
                    if (deleted)
                    {
                        // Removes every tag that is no longer linked to any item, not only this
                        // item's tags; it runs only when the delete above removed a row.
                        const string clean = @"
                        DELETE t FROM media_tags t
                        LEFT JOIN media_item_tags it ON it.media_tag_id = t.id
                        WHERE it.media_tag_id IS NULL;";

                        using (var cleanCommand = new MySqlCommand(clean, MelronorConnection))
                        {
                            cleanCommand.ExecuteNonQuery();
                        }
                    }

                    // Returning here still runs the finally block, which disconnects and then
                    // raises the Media change event; in this class only Delete and WriteRights
                    // raise it.
                    return deleted;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting a media library picture", ex);
                deleted = false;
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (deleted)
                {
                    AppDataChanged.Raise(AppDataArea.Media);
                }
            }
        }

        /// <summary>
        /// Columns are found by name, so one reader method serves Search, which omits image_data,
        /// and Get, which selects it; includeImage must match that. NULL text becomes an empty
        /// string, NULL numbers 0 and a NULL created_at DateTime.MinValue, while updated_at stays
        /// null. Kind, storage kind and source pass through their Normalize methods, so stored
        /// values come back in the forms other code compares against, such as "Url" and "File".
        /// </summary>
        private static MediaItem ReadItem(MySqlDataReader reader, bool includeImage)
        {
            // The ordinal is looked up once and used twice for the nullable timestamp.
            int updatedOrdinal = reader.GetOrdinal("updated_at");
            return new MediaItem
            {
                Id = reader.GetInt32("id"),
                Title = reader.IsDBNull(reader.GetOrdinal("title")) ? "" : reader.GetString("title"),
                Kind = MediaKinds.Normalize(reader.IsDBNull(reader.GetOrdinal("kind")) ? "" : reader.GetString("kind")),
                FileName = reader.IsDBNull(reader.GetOrdinal("file_name")) ? "" : reader.GetString("file_name"),
                MimeType = reader.IsDBNull(reader.GetOrdinal("mime_type")) ? "" : reader.GetString("mime_type"),
                Width = reader.IsDBNull(reader.GetOrdinal("width")) ? 0 : reader.GetInt32("width"),
                Height = reader.IsDBNull(reader.GetOrdinal("height")) ? 0 : reader.GetInt32("height"),
                FileSize = reader.IsDBNull(reader.GetOrdinal("file_size")) ? 0 : reader.GetInt64("file_size"),
                DurationSeconds = ReadDuration(reader),
                StorageKind = MediaStorage.Normalize(reader.IsDBNull(reader.GetOrdinal("storage_kind")) ? "" : reader.GetString("storage_kind")),
                StorageLocation = reader.IsDBNull(reader.GetOrdinal("storage_location")) ? "" : reader.GetString("storage_location"),
                Source = MediaSources.Normalize(reader.IsDBNull(reader.GetOrdinal("source")) ? "" : reader.GetString("source")),
                SourceUrl = reader.IsDBNull(reader.GetOrdinal("source_url")) ? "" : reader.GetString("source_url"),
                ImageData = includeImage ? ReadBytes(reader, "image_data") : Array.Empty<byte>(),
                Thumbnail = ReadBytes(reader, "thumbnail"),
                UploadedBy = reader.IsDBNull(reader.GetOrdinal("uploaded_by")) ? "" : reader.GetString("uploaded_by"),
                CreatedAt = reader.IsDBNull(reader.GetOrdinal("created_at")) ? DateTime.MinValue : reader.GetDateTime("created_at"),
                UpdatedAt = reader.IsDBNull(updatedOrdinal) ? (DateTime?)null : reader.GetDateTime(updatedOrdinal),
                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? "" : reader.GetString("notes")
            };
        }

        /// <summary>
        /// duration_seconds is NULL for pictures and for references without a known length; null is
        /// kept rather than turned into 0.
        /// </summary>
        private static int? ReadDuration(MySqlDataReader reader)
        {
            int ordinal = reader.GetOrdinal("duration_seconds");
            return reader.IsDBNull(ordinal) ? (int?)null : reader.GetInt32(ordinal);
        }

        /// <summary>
        /// Adds one column when it is not there yet. Repeating the migration is safe.
        /// </summary>
        private void EnsureColumn(string columnName, string columnDefinition)
        {
            // The check is limited to the current database through DATABASE(), so tables of the
            // same name in other schemas on the server are ignored. The column name and definition
            // are spliced into the ALTER text because MySQL does not accept parameters for
            // identifiers or types; every call here passes constant strings.
            const string check = @"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'media_items' AND COLUMN_NAME = @column;";

            using (var command = new MySqlCommand(check, MelronorConnection))
            {
                command.Parameters.AddWithValue("@column", columnName);
                object scalar = command.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value && Convert.ToInt32(scalar) > 0)
                {
                    return;
                }
            }

            var alter = "ALTER TABLE media_items ADD COLUMN " + columnName + " " + columnDefinition + ";";
            using (var command = new MySqlCommand(alter, MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same check-then-add steps as EnsureColumn, pointed at media_inbox.
        /// </summary>
        private void EnsureInboxColumn(string columnName, string columnDefinition)
        {
            const string check = @"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'media_inbox' AND COLUMN_NAME = @column;";

            using (var command = new MySqlCommand(check, MelronorConnection))
            {
                command.Parameters.AddWithValue("@column", columnName);
                object scalar = command.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value && Convert.ToInt32(scalar) > 0)
                {
                    return;
                }
            }

            var alter = "ALTER TABLE media_inbox ADD COLUMN " + columnName + " " + columnDefinition + ";";
            using (var command = new MySqlCommand(alter, MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A NULL blob comes back as an empty array, which is what lets Add, AddReference and
        /// AcceptInbox test ImageData.Length and Thumbnail.Length without null checks.
        /// </summary>
        private static byte[] ReadBytes(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
            {
                return Array.Empty<byte>();
            }

            return (byte[])reader[column];
        }

        /// <summary>
        /// Loads tags for the pictures in the search results.
        /// </summary>
        private void AttachTags(List<MediaItem> items)
        {
            // Opens its own connection, so callers must have closed theirs first. With one item
            // only its links are read; with more, every link in the table is read and rows for
            // items not in the list are skipped. Names arrive sorted, so each item's list is
            // alphabetical; items without links are left unchanged, and errors are only logged.
            // For ids 3 and 7 with links (3, easter), (5, choir) and (7, youth), item 3 gets
            // [easter], item 7 gets [youth] and the row for 5 is ignored.
            if (items.Count == 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                var byItem = new Dictionary<int, List<string>>();
                string sql = items.Count == 1
                    ? @"
                    SELECT it.media_item_id, t.name
                    FROM media_item_tags it
                    INNER JOIN media_tags t ON t.id = it.media_tag_id
                    WHERE it.media_item_id = @id
                    ORDER BY t.name;"
                    : @"
                    SELECT it.media_item_id, t.name
                    FROM media_item_tags it
                    INNER JOIN media_tags t ON t.id = it.media_tag_id
                    ORDER BY t.name;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    if (items.Count == 1)
                    {
                        command.Parameters.AddWithValue("@id", items[0].Id);
                    }

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int itemId = reader.GetInt32("media_item_id");
                            string name = reader.GetString("name");
                            if (!byItem.TryGetValue(itemId, out var names))
                            {
                                names = new List<string>();
                                byItem[itemId] = names;
                            }

                            names.Add(name);
                        }

                        for (int i = 0; i < items.Count; i++)
                        {
                            MediaItem item = items[i];
                            if (byItem.TryGetValue(item.Id, out var names))
                            {
                                // Entries are replaced in place with a tagged copy, so the
                                // caller's list ends up holding new objects.
                                items[i] = CopyWithTags(item, names);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading media library tags", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private static MediaItem CopyWithTags(MediaItem item, IReadOnlyList<string> tags)
        {
            return item.WithTags(tags);
        }

        /// <summary>
        /// Replaces the tags on a picture with the names in the tag box (comma or semicolon).
        /// </summary>
        private void ReplaceTags(int itemId, IReadOnlyList<string> tags, MySqlTransaction transaction)
        {
            // Joining and re-parsing runs the caller's names through the same parser as tag box
            // text, so both arrive in one normalized form. An empty result throws, which makes the
            // caller's catch roll back the whole item write.
            IReadOnlyList<string> names = MediaTagText.Parse(MediaTagText.Join(tags));
            if (names.Count == 0)
            {
                throw new InvalidOperationException("Add at least one tag.");
            }

            // All existing links for the item are removed first, so the item ends with exactly the
            // parsed names; a tag dropped this way is cleared by the final step if no other item
            // uses it.
            const string deleteLinks = "DELETE FROM media_item_tags WHERE media_item_id = @id;";
            using (var delete = new MySqlCommand(deleteLinks, MelronorConnection, transaction))
            {
                delete.Parameters.AddWithValue("@id", itemId);
                delete.ExecuteNonQuery();
            }

            // When the name already exists the unique key turns the insert into an update, and id
            // = LAST_INSERT_ID(id) makes LastInsertedId report that existing id; a new name
            // reports its new id. Either way tagId is the row to link.
            const string upsertTag = @"
                    INSERT INTO media_tags (name) VALUES (@name)
                    ON DUPLICATE KEY UPDATE id = LAST_INSERT_ID(id);";

            // INSERT IGNORE skips a link that is already present, for example when two parsed
            // names resolve to the same tag row under the unique key's comparison, instead of
            // failing the transaction.
            const string insertLink = @"
                    INSERT IGNORE INTO media_item_tags (media_item_id, media_tag_id)
                    VALUES (@item, @tag);";

            foreach (string tag in names)
            {
                int tagId;
                using (var upsert = new MySqlCommand(upsertTag, MelronorConnection, transaction))
                {
                    upsert.Parameters.AddWithValue("@name", tag);
                    upsert.ExecuteNonQuery();
                    tagId = (int)upsert.LastInsertedId;
                }

                using (var link = new MySqlCommand(insertLink, MelronorConnection, transaction))
                {
                    link.Parameters.AddWithValue("@item", itemId);
                    link.Parameters.AddWithValue("@tag", tagId);
                    link.ExecuteNonQuery();
                }
            }

            // Deletes every tag left with no links anywhere; because it runs inside the
            // transaction, a rollback restores those tags too.
            const string clean = @"
                    DELETE t FROM media_tags t
                    LEFT JOIN media_item_tags it ON it.media_tag_id = t.id
                    WHERE it.media_tag_id IS NULL;";

            using (var deleteUnused = new MySqlCommand(clean, MelronorConnection, transaction))
            {
                deleteUnused.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A null or empty value, after cutting to 2048 characters, is stored as NULL rather than
        /// an empty string; TrimTo only shortens, so a value made of spaces is stored as it is.
        /// </summary>
        private static object SourceUrlOrNull(string sourceUrl)
        {
            string value = TrimTo(sourceUrl, 2048);
            return value.Length > 0 ? (object)value : DBNull.Value;
        }

        /// <summary>
        /// Null becomes an empty string and longer text is cut to max characters; "abcdef" with max
        /// 4 gives "abcd". It never removes spaces.
        /// </summary>
        private static string TrimTo(string value, int max)
        {
            string text = value ?? "";
            return text.Length <= max ? text : text.Substring(0, max);
        }

        /// <summary>
        /// Saves a picture uploaded from a phone until staff accept or reject it.
        /// </summary>
        public int AddImageToInbox(
            PreparedMediaImage image,
            string kind,
            string submittedBy,
            string notes,
            string source,
            string sourceUrl,
            string tags = null)
        {
            // Inbox rows need no tags and get no tag check; tags are stored as the given text cut
            // to 500 characters, with null becoming an empty string. A single insert, so no
            // transaction is used.
            if (image == null || image.ImageData.Length == 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            try
            {
                const string insert = @"
                    INSERT INTO media_inbox (
                        title, kind, file_name, mime_type, width, height, file_size,
                        duration_seconds, storage_kind, storage_location, source, source_url,
                        image_data, thumbnail, submitted_by, created_at, notes, tags
                    ) VALUES (
                        @title, @kind, @fileName, @mime, @width, @height, @fileSize,
                        NULL, @storageKind, NULL, @source, @sourceUrl,
                        @image, @thumbnail, @submittedBy, CURRENT_TIMESTAMP, @notes, @tags
                    );";

                using (var command = new MySqlCommand(insert, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@title", TrimTo(image.Title, 255));
                    command.Parameters.AddWithValue("@kind", MediaKinds.Normalize(kind));
                    command.Parameters.AddWithValue("@fileName", TrimTo(image.FileName, 255));
                    command.Parameters.AddWithValue("@mime", TrimTo(image.MimeType, 100));
                    command.Parameters.AddWithValue("@width", image.Width);
                    command.Parameters.AddWithValue("@height", image.Height);
                    command.Parameters.AddWithValue("@fileSize", (long)image.ImageData.Length);
                    command.Parameters.AddWithValue("@storageKind", "Database");
                    command.Parameters.AddWithValue("@source", MediaSources.Normalize(source));
                    command.Parameters.AddWithValue("@sourceUrl", SourceUrlOrNull(sourceUrl));
                    command.Parameters.Add("@image", MySqlDbType.MediumBlob).Value = image.ImageData;
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value =
                        image.Thumbnail.Length > 0 ? (object)image.Thumbnail : DBNull.Value;
                    command.Parameters.AddWithValue("@submittedBy", TrimTo(submittedBy, 100));
                    command.Parameters.AddWithValue("@notes", notes ?? "");
                    command.Parameters.AddWithValue("@tags", TrimTo(tags, 500));

                    command.ExecuteNonQuery();
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding a picture to the media inbox", ex);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves a phone video link or copied file path until staff accept or reject it.
        /// </summary>
        public int AddReferenceToInbox(
            PreparedMediaReference reference,
            string kind,
            string submittedBy,
            string notes,
            string source,
            string sourceUrl,
            string tags = null)
        {
            // Same checks as AddReference, but the source is only normalized and never derived
            // from the storage kind; AcceptInbox leaves that choice to AddReference later.
            if (reference == null
                || !MediaStorage.IsExternal(reference.StorageKind)
                || string.IsNullOrWhiteSpace(reference.StorageLocation)
                || !EnsureSchema()
                || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            try
            {
                const string insert = @"
                    INSERT INTO media_inbox (
                        title, kind, file_name, mime_type, width, height, file_size,
                        duration_seconds, storage_kind, storage_location, source, source_url,
                        image_data, thumbnail, submitted_by, created_at, notes, tags
                    ) VALUES (
                        @title, @kind, @fileName, @mime, 0, 0, @fileSize,
                        @duration, @storageKind, @storageLocation, @source, @sourceUrl,
                        NULL, @thumbnail, @submittedBy, CURRENT_TIMESTAMP, @notes, @tags
                    );";

                using (var command = new MySqlCommand(insert, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@title", TrimTo(reference.Title, 255));
                    command.Parameters.AddWithValue("@kind", MediaKinds.Normalize(kind));
                    command.Parameters.AddWithValue("@fileName", TrimTo(reference.FileName, 255));
                    command.Parameters.AddWithValue("@mime", TrimTo(reference.MimeType, 100));
                    command.Parameters.AddWithValue("@fileSize", reference.FileSize < 0 ? 0 : reference.FileSize);
                    command.Parameters.AddWithValue("@duration",
                        reference.DurationSeconds.HasValue ? (object)reference.DurationSeconds.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@storageKind", MediaStorage.Normalize(reference.StorageKind));
                    command.Parameters.AddWithValue("@storageLocation", TrimTo(reference.StorageLocation, 2048));
                    command.Parameters.AddWithValue("@source", MediaSources.Normalize(source));
                    command.Parameters.AddWithValue("@sourceUrl", SourceUrlOrNull(sourceUrl));
                    command.Parameters.Add("@thumbnail", MySqlDbType.MediumBlob).Value =
                        reference.Thumbnail.Length > 0 ? (object)reference.Thumbnail : DBNull.Value;
                    command.Parameters.AddWithValue("@submittedBy", TrimTo(submittedBy, 100));
                    command.Parameters.AddWithValue("@notes", notes ?? "");
                    command.Parameters.AddWithValue("@tags", TrimTo(tags, 500));

                    command.ExecuteNonQuery();
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding a video to the media inbox", ex);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// How many phone uploads are waiting for review.
        /// </summary>
        public int CountInbox()
        {
            // Any failure gives 0, the same value as an empty inbox.
            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                const string sql = "SELECT COUNT(*) FROM media_inbox;";
                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    object scalar = command.ExecuteScalar();
                    return scalar == null || scalar == DBNull.Value ? 0 : Convert.ToInt32(scalar);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error counting the media inbox", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Lists pending phone uploads (without pixel blobs to keep the list fast).
        /// </summary>
        public IReadOnlyList<MediaInboxItem> ListInbox()
        {
            var result = new List<MediaInboxItem>();
            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                // Oldest uploads come first, with id ordering rows created in the same second;
                // image_data is left out, so includeImage must stay false.
                const string sql = @"
                    SELECT id, title, kind, file_name, mime_type, width, height, file_size,
                           duration_seconds, storage_kind, storage_location, source, source_url,
                           thumbnail, submitted_by, created_at, notes, tags
                    FROM media_inbox
                    ORDER BY created_at, id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(ReadInbox(reader, includeImage: false));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing the media inbox", ex);
                result.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Moves a phone upload into the library after tags are saved.
        /// </summary>
        public int AcceptInbox(int id, IReadOnlyList<string> tags)
        {
            // The tags come from the caller, not from the tags text stored on the inbox row. They
            // are checked here and again inside Add or AddReference.
            if (!MediaTagText.HasAny(tags) || RestrictedDocumentRules.HasReservedTag(tags) || id <= 0)
            {
                return -1;
            }

            // GetInbox reads the full row, including image bytes, through its own connection.
            MediaInboxItem queued = GetInbox(id);
            if (queued == null)
            {
                return -1;
            }

            int itemId;
            // External rows become references; every other row is copied as a picture and needs
            // stored bytes.
            if (MediaStorage.IsExternal(queued.StorageKind))
            {
                var prepared = new PreparedMediaReference
                {
                    FileName = queued.FileName,
                    Title = queued.Title,
                    MimeType = queued.MimeType,
                    FileSize = queued.FileSize,
                    DurationSeconds = queued.DurationSeconds,
                    Thumbnail = queued.Thumbnail,
                    StorageKind = queued.StorageKind,
                    StorageLocation = queued.StorageLocation
                };

                // A "File" source is passed as null so AddReference picks the source from the
                // storage kind, giving "Url" and the storage location as URL for Url storage; any
                // other source passes through unchanged.
                itemId = AddReference(
                    prepared,
                    queued.Kind,
                    queued.SubmittedBy,
                    queued.Notes,
                    tags,
                    queued.Source == "File" ? null : queued.Source,
                    queued.SourceUrl);
            }
            else
            {
                // A picture row without bytes cannot be added, and the inbox row is kept.
                if (queued.ImageData.Length == 0)
                {
                    return -1;
                }

                var prepared = new PreparedMediaImage
                {
                    FileName = queued.FileName,
                    Title = queued.Title,
                    MimeType = queued.MimeType,
                    Width = queued.Width,
                    Height = queued.Height,
                    ImageData = queued.ImageData,
                    Thumbnail = queued.Thumbnail
                };

                itemId = Add(
                    prepared,
                    queued.Kind,
                    queued.SubmittedBy,
                    queued.Notes,
                    tags,
                    queued.Source,
                    queued.SourceUrl);
            }

            // When the library insert fails the inbox row stays in place, so the upload can be
            // accepted again.
            if (itemId <= 0)
            {
                return -1;
            }

            // The inbox row is removed only after the library item is committed, through a
            // separate connection from the insert.
            DeleteInboxRow(id);
            return itemId;
        }

        /// <summary>
        /// Deletes a phone upload without adding it to the library.
        /// </summary>
        public bool DiscardInbox(int id)
        {
            // The row is read before it is deleted so its storage details are still known for the
            // file cleanup; a missing row or a failed delete returns false and leaves any file
            // alone.
            MediaInboxItem queued = id > 0 ? GetInbox(id) : null;
            if (queued == null || !DeleteInboxRow(id))
            {
                return false;
            }

            // Only a file kept under the app's own phone or forms folders is deleted; a path
            // anywhere else is left in place. A failed file delete is logged and true is still
            // returned because the inbox row is already gone.
            if (queued.StorageKind == "File" && IsAppMediaFile(queued.StorageLocation))
            {
                try
                {
                    if (File.Exists(queued.StorageLocation))
                    {
                        File.Delete(queued.StorageLocation);
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Error deleting an inbox video file", ex);
                }
            }

            return true;
        }

        private MediaInboxItem GetInbox(int id)
        {
            // Reads the full inbox row, with image bytes, for AcceptInbox and DiscardInbox; an
            // unknown id gives null.
            if (id <= 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                const string sql = @"
                    SELECT id, title, kind, file_name, mime_type, width, height, file_size,
                           duration_seconds, storage_kind, storage_location, source, source_url,
                           image_data, thumbnail, submitted_by, created_at, notes, tags
                    FROM media_inbox
                    WHERE id = @id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    using (var reader = command.ExecuteReader())
                    {
                        return reader.Read() ? ReadInbox(reader, includeImage: true) : null;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading a media inbox item", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Skips EnsureSchema because it runs only after GetInbox has ensured it; true only when a
        /// row was actually removed.
        /// </summary>
        private bool DeleteInboxRow(int id)
        {
            if (id <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string sql = "DELETE FROM media_inbox WHERE id = @id;";
                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing a media inbox item", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Mirrors ReadItem for inbox rows: submitted_by instead of uploaded_by, no updated_at, and
        /// the tags column returned as raw text. The same care with includeImage applies, since
        /// ListInbox does not select image_data.
        /// </summary>
        private static MediaInboxItem ReadInbox(MySqlDataReader reader, bool includeImage)
        {
            return new MediaInboxItem
            {
                Id = reader.GetInt32("id"),
                Title = reader.IsDBNull(reader.GetOrdinal("title")) ? "" : reader.GetString("title"),
                Kind = MediaKinds.Normalize(reader.IsDBNull(reader.GetOrdinal("kind")) ? "" : reader.GetString("kind")),
                FileName = reader.IsDBNull(reader.GetOrdinal("file_name")) ? "" : reader.GetString("file_name"),
                MimeType = reader.IsDBNull(reader.GetOrdinal("mime_type")) ? "" : reader.GetString("mime_type"),
                Width = reader.IsDBNull(reader.GetOrdinal("width")) ? 0 : reader.GetInt32("width"),
                Height = reader.IsDBNull(reader.GetOrdinal("height")) ? 0 : reader.GetInt32("height"),
                FileSize = reader.IsDBNull(reader.GetOrdinal("file_size")) ? 0 : reader.GetInt64("file_size"),
                DurationSeconds = ReadDuration(reader),
                StorageKind = MediaStorage.Normalize(reader.IsDBNull(reader.GetOrdinal("storage_kind")) ? "" : reader.GetString("storage_kind")),
                StorageLocation = reader.IsDBNull(reader.GetOrdinal("storage_location")) ? "" : reader.GetString("storage_location"),
                Source = MediaSources.Normalize(reader.IsDBNull(reader.GetOrdinal("source")) ? "" : reader.GetString("source")),
                SourceUrl = reader.IsDBNull(reader.GetOrdinal("source_url")) ? "" : reader.GetString("source_url"),
                ImageData = includeImage ? ReadBytes(reader, "image_data") : Array.Empty<byte>(),
                Thumbnail = ReadBytes(reader, "thumbnail"),
                SubmittedBy = reader.IsDBNull(reader.GetOrdinal("submitted_by")) ? "" : reader.GetString("submitted_by"),
                CreatedAt = reader.IsDBNull(reader.GetOrdinal("created_at")) ? DateTime.MinValue : reader.GetDateTime("created_at"),
                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? "" : reader.GetString("notes"),
                Tags = reader.IsDBNull(reader.GetOrdinal("tags")) ? "" : reader.GetString("tags")
            };
        }

        private static bool IsAppMediaFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // The root is the local application data folder plus PrineZo and MediaLibrary, made
            // absolute so it compares directly with the resolved path below.
            string root = Path.GetFullPath(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PrineZo",
                "MediaLibrary"));
            string full;
            try
            {
                // GetFullPath resolves relative parts, so a path that steps out of the folders
                // with ".." does not pass; a path it cannot parse returns false.
                full = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return false;
            }

            // The trailing separator keeps a sibling folder such as phone2 from matching, and the
            // case-insensitive compare accepts paths that differ only in letter case.
            // root\phone\clip.mp4 matches; root\phone2\clip.mp4 does not.
            string phoneRoot = Path.Combine(root, "phone") + Path.DirectorySeparatorChar;
            string formsRoot = Path.Combine(root, "forms") + Path.DirectorySeparatorChar;
            return full.StartsWith(phoneRoot, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(formsRoot, StringComparison.OrdinalIgnoreCase);
        }

        // ---- Built-in collections and saved tag collections ----

        private void EnsureCollections()
        {
            // Called from EnsureSchema on its open connection. User collections keep an empty
            // built_in_key, which RenameCollection and DeleteCollection require, and names are
            // unique across built-in and user rows alike.
            const string createTable = @"
                CREATE TABLE IF NOT EXISTS media_collections (
                    id INT AUTO_INCREMENT PRIMARY KEY,
                    name VARCHAR(100) NOT NULL,
                    built_in_key VARCHAR(40) NOT NULL DEFAULT '',
                    tags VARCHAR(500) NOT NULL DEFAULT '',
                    kind_filter VARCHAR(20) NOT NULL DEFAULT '',
                    sort_order INT NOT NULL DEFAULT 0,
                    UNIQUE KEY uk_media_collection_name (name)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

            using (var create = new MySqlCommand(createTable, MelronorConnection))
            {
                create.ExecuteNonQuery();
            }

            // Every full schema pass deletes the row whose built-in key is "backgrounds" before
            // the defaults are written.
            const string removeBackgrounds = "DELETE FROM media_collections WHERE built_in_key = @key;";
            using (var remove = new MySqlCommand(removeBackgrounds, MelronorConnection))
            {
                remove.Parameters.AddWithValue("@key", "backgrounds");
                remove.ExecuteNonQuery();
            }

            // Each default is matched by its key: an existing row is overwritten with the current
            // name, tags, kind filter and sort order, and a missing one is inserted.
            foreach (MediaCollection starter in MediaCollection.Defaults)
            {
                const string findBuiltIn = "SELECT COUNT(*) FROM media_collections WHERE built_in_key = @key;";

                using (var find = new MySqlCommand(findBuiltIn, MelronorConnection))
                {
                    find.Parameters.AddWithValue("@key", starter.Key);
                    object count = find.ExecuteScalar();
                    bool exists = count != null && count != DBNull.Value && Convert.ToInt32(count) > 0;

                    if (exists)
                    {
                        const string updateBuiltIn = @"
                        UPDATE media_collections
                        SET name = @name, tags = @tags, kind_filter = @kind, sort_order = @sort
                        WHERE built_in_key = @key;";

                        using (var update = new MySqlCommand(updateBuiltIn, MelronorConnection))
                        {
                            update.Parameters.AddWithValue("@name", starter.Name);
                            update.Parameters.AddWithValue("@key", starter.Key);
                            update.Parameters.AddWithValue("@tags", MediaTagText.Join(starter.Tags));
                            update.Parameters.AddWithValue("@kind", starter.KindFilter);
                            update.Parameters.AddWithValue("@sort", starter.SortOrder);
                            update.ExecuteNonQuery();
                        }

                        continue;
                    }

                    InsertBuiltIn(starter, starter.Name);
                }
            }
        }

        /// <summary>
        /// Any insert error causes one retry under the name with the key appended in parentheses,
        /// so "Songs" with key "songs" becomes "Songs (songs)". A name already containing "(" is
        /// rethrown without retry, and an error on the retry propagates to EnsureSchema, which then
        /// does not mark the library ready.
        /// </summary>
        private void InsertBuiltIn(MediaCollection starter, string name)
        {
            try
            {
                InsertBuiltInRow(starter, name);
            }
            catch (Exception)
            {
                // An old saved list may already use the English name.
                if (name.Contains('(', StringComparison.Ordinal))
                {
                    throw;
                }

                InsertBuiltInRow(starter, starter.Name + " (" + starter.Key + ")");
            }
        }

        /// <summary>
        /// Writes one built-in row under the given display name; tags are stored as joined text and
        /// parsed back by ListCollections.
        /// </summary>
        private void InsertBuiltInRow(MediaCollection starter, string name)
        {
            const string insert = @"
                INSERT INTO media_collections (name, built_in_key, tags, kind_filter, sort_order)
                VALUES (@name, @key, @tags, @kind, @sort);";

            using (var add = new MySqlCommand(insert, MelronorConnection))
            {
                add.Parameters.AddWithValue("@name", name);
                add.Parameters.AddWithValue("@key", starter.Key);
                add.Parameters.AddWithValue("@tags", MediaTagText.Join(starter.Tags));
                add.Parameters.AddWithValue("@kind", starter.KindFilter);
                add.Parameters.AddWithValue("@sort", starter.SortOrder);
                add.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// MediaCollection.All is always first, even when the database cannot be reached; stored
        /// rows follow by sort_order, then id. If reading fails partway, rows already added stay in
        /// the list.
        /// </summary>
        public IReadOnlyList<MediaCollection> ListCollections()
        {
            var result = new List<MediaCollection>();
            result.Add(MediaCollection.All);

            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                const string sql = @"
                    SELECT id, name, built_in_key, tags, kind_filter, sort_order
                    FROM media_collections
                    ORDER BY sort_order, id;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(new MediaCollection
                        {
                            Id = reader.GetInt32("id"),
                            Name = reader.IsDBNull(reader.GetOrdinal("name")) ? "" : reader.GetString("name"),
                            Key = reader.IsDBNull(reader.GetOrdinal("built_in_key")) ? "" : reader.GetString("built_in_key"),
                            Tags = MediaTagText.Parse(reader.IsDBNull(reader.GetOrdinal("tags")) ? "" : reader.GetString("tags")),
                            KindFilter = reader.IsDBNull(reader.GetOrdinal("kind_filter")) ? "" : reader.GetString("kind_filter"),
                            SortOrder = reader.IsDBNull(reader.GetOrdinal("sort_order")) ? 0 : reader.GetInt32("sort_order")
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading media collections", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Validation runs before any database work: the trimmed name must be non-empty and the tag
        /// text must parse to at least one tag, each case with its own message.
        /// </summary>
        public int AddCollection(string name, string tagsText, out string error)
        {
            error = "";
            string clean = (name ?? "").Trim();
            if (clean.Length == 0)
            {
                error = Strings.MediaLibrary_CollectionNeedName;
                return -1;
            }

            IReadOnlyList<string> tags = MediaTagText.Parse(tagsText);
            if (tags.Count == 0)
            {
                error = Strings.MediaLibrary_CollectionNeedTag;
                return -1;
            }

            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = Strings.MediaLibrary_CollectionSaveFailed;
                return -1;
            }

            try
            {
                // A new collection goes after every existing one: a highest sort_order of 4 gives
                // 5, and an empty table gives IFNULL 0 and so 1. Name and tags are cut to 100 and
                // 500 characters.
                int sort = 1;
                const string sortSql = "SELECT IFNULL(MAX(sort_order), 0) FROM media_collections;";
                using (var find = new MySqlCommand(sortSql, MelronorConnection))
                {
                    object value = find.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        sort = Convert.ToInt32(value) + 1;
                    }
                }

                const string insert = @"
                    INSERT INTO media_collections (name, built_in_key, tags, kind_filter, sort_order)
                    VALUES (@name, '', @tags, '', @sort);";

                using (var add = new MySqlCommand(insert, MelronorConnection))
                {
                    add.Parameters.AddWithValue("@name", TrimTo(clean, 100));
                    add.Parameters.AddWithValue("@tags", TrimTo(MediaTagText.Join(tags), 500));
                    add.Parameters.AddWithValue("@sort", sort);
                    add.ExecuteNonQuery();
                    return (int)add.LastInsertedId;
                }
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                // MySQL error 1062 is a duplicate entry; here it comes from the unique collection
                // name and is reported with its own message instead of being logged.
                error = Strings.MediaLibrary_CollectionDuplicate;
                return -1;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding a media collection", ex);
                error = Strings.MediaLibrary_CollectionSaveFailed;
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A zero or negative id is reported with the need-name message, the same as a blank name.
        /// </summary>
        public bool RenameCollection(int id, string name, string tagsText, out string error)
        {
            error = "";
            string clean = (name ?? "").Trim();
            if (id <= 0 || clean.Length == 0)
            {
                error = Strings.MediaLibrary_CollectionNeedName;
                return false;
            }

            IReadOnlyList<string> tags = MediaTagText.Parse(tagsText);
            if (tags.Count == 0)
            {
                error = Strings.MediaLibrary_CollectionNeedTag;
                return false;
            }

            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                error = Strings.MediaLibrary_CollectionSaveFailed;
                return false;
            }

            try
            {
                // built_in_key = '' leaves built-in collections untouched; a built-in id or an id
                // that does not exist reports no row changed and gets the save-failed message.
                const string sql = @"
                    UPDATE media_collections
                    SET name = @name, tags = @tags
                    WHERE id = @id AND built_in_key = '';";

                using (var update = new MySqlCommand(sql, MelronorConnection))
                {
                    update.Parameters.AddWithValue("@name", TrimTo(clean, 100));
                    update.Parameters.AddWithValue("@tags", TrimTo(MediaTagText.Join(tags), 500));
                    update.Parameters.AddWithValue("@id", id);
                    if (update.ExecuteNonQuery() > 0)
                    {
                        return true;
                    }
                }

                error = Strings.MediaLibrary_CollectionSaveFailed;
                return false;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                error = Strings.MediaLibrary_CollectionDuplicate;
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error renaming a media collection", ex);
                error = Strings.MediaLibrary_CollectionSaveFailed;
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool DeleteCollection(int id)
        {
            if (id <= 0 || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Only user collections can be removed; a built-in id returns false.
                const string sql = "DELETE FROM media_collections WHERE id = @id AND built_in_key = '';";
                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting a media collection", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // MARK: Rights

        private bool EnsureRightsStored()
        {
            // Used on the fast path of EnsureSchema. When MediaLibrarySchema says no table is
            // needed for what SchemaMemory knows, true is returned without connecting; otherwise
            // the rights table is created or repaired and then remembered.
            if (!MediaLibrarySchema.NeedsRightsTable(SchemaMemory.HasTable("media_rights")))
            {
                return true;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                EnsureRights();
                SchemaMemory.RememberTable("media_rights");
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not create media_rights on the church database.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private void EnsureRights()
        {
            // One row per item keyed by media_item_id, which the upsert in WriteRights depends on.
            const string create = @"
                CREATE TABLE IF NOT EXISTS media_rights (
                    media_item_id INT NOT NULL PRIMARY KEY,
                    license VARCHAR(40) NOT NULL DEFAULT 'Unknown',
                    credit VARCHAR(255) NOT NULL DEFAULT '',
                    people_shown TINYINT NOT NULL DEFAULT 0,
                    minor_shown TINYINT NOT NULL DEFAULT 0,
                    release_on_file TINYINT NOT NULL DEFAULT 0,
                    allowed_uses VARCHAR(200) NOT NULL DEFAULT '',
                    expires_on DATE NULL
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

            using (var command = new MySqlCommand(create, MelronorConnection))
            {
                command.ExecuteNonQuery();
            }

            // Repair a partial table from an older build that may have used different columns.
            EnsureRightsColumn("media_item_id", "INT NOT NULL");
            // Each column check adds only what is missing; columns that already exist keep their
            // current definition.
            EnsureRightsColumn("license", "VARCHAR(40) NOT NULL DEFAULT 'Unknown'");
            EnsureRightsColumn("credit", "VARCHAR(255) NOT NULL DEFAULT ''");
            EnsureRightsColumn("people_shown", "TINYINT NOT NULL DEFAULT 0");
            EnsureRightsColumn("minor_shown", "TINYINT NOT NULL DEFAULT 0");
            EnsureRightsColumn("release_on_file", "TINYINT NOT NULL DEFAULT 0");
            EnsureRightsColumn("allowed_uses", "VARCHAR(200) NOT NULL DEFAULT ''");
            EnsureRightsColumn("expires_on", "DATE NULL");
        }

        /// <summary>
        /// Runs inside the caller's transaction, so it sees that transaction's own changes; SELECT
        /// 1 gives null when no row matches.
        /// </summary>
        private static bool MediaItemExists(int id, MySqlTransaction transaction)
        {
            const string exists = "SELECT 1 FROM media_items WHERE id = @id;";

            using (var command = new MySqlCommand(exists, MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@id", id);
                object scalar = command.ExecuteScalar();
                return scalar != null && scalar != DBNull.Value;
            }
        }

        /// <summary>
        /// Same check-then-add steps as EnsureColumn, pointed at media_rights.
        /// </summary>
        private void EnsureRightsColumn(string columnName, string columnDefinition)
        {
            const string check = @"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'media_rights' AND COLUMN_NAME = @column;";

            using (var command = new MySqlCommand(check, MelronorConnection))
            {
                command.Parameters.AddWithValue("@column", columnName);
                object scalar = command.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value && Convert.ToInt32(scalar) > 0)
                {
                    return;
                }
            }

            var alter = "ALTER TABLE media_rights ADD COLUMN " + columnName + " " + columnDefinition + ";";
            using (var command = new MySqlCommand(alter, MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// One read for the rights column in the media list. Missing rows are skipped.
        /// </summary>
        public Dictionary<int, MediaRights> LoadRights()
        {
            // All rights rows are read in one query, grouped by item id and reduced per item by
            // MediaRightsRead.Latest; items without a row are absent from the map. The map is
            // filled only after the reader finishes, so a read error returns an empty map rather
            // than a partial one.
            var map = new Dictionary<int, MediaRights>();
            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return map;
            }

            try
            {
                const string sql = @"
                    SELECT media_item_id, license, credit, people_shown, minor_shown, release_on_file, allowed_uses, expires_on
                    FROM media_rights;";

                using (var command = new MySqlCommand(sql, MelronorConnection))
                using (var reader = command.ExecuteReader())
                {
                    var byItem = new Dictionary<int, List<MediaRights>>();
                    while (reader.Read())
                    {
                        int itemId = reader.GetInt32("media_item_id");
                        if (!byItem.TryGetValue(itemId, out var rows))
                        {
                            rows = new List<MediaRights>();
                            byItem[itemId] = rows;
                        }

                        rows.Add(ReadRightsRow(reader));
                    }

                    foreach (var pair in byItem)
                    {
                        map[pair.Key] = MediaRightsRead.Latest(pair.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading media rights", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return map;
        }

        /// <summary>
        /// Reads the reader to its end; no rows gives null, which Get and WriteRights treat as no
        /// saved rights.
        /// </summary>
        private static MediaRights ReadLatestRights(MySqlDataReader reader)
        {
            var rows = new List<MediaRights>();
            while (reader.Read())
            {
                rows.Add(ReadRightsRow(reader));
            }

            return rows.Count == 0 ? null : MediaRightsRead.Latest(rows);
        }

        /// <summary>
        /// The three flags are passed as raw values, or null for NULL, and MediaRightsRead.Row
        /// turns them and the texts into one MediaRights; a NULL expiry stays null.
        /// </summary>
        private static MediaRights ReadRightsRow(MySqlDataReader reader)
        {
            int expiresOrdinal = reader.GetOrdinal("expires_on");
            string license = ReadText(reader, "license");
            string credit = ReadText(reader, "credit");
            object people = ReadValue(reader, "people_shown");
            object minor = ReadValue(reader, "minor_shown");
            object release = ReadValue(reader, "release_on_file");
            string uses = ReadText(reader, "allowed_uses");
            DateTime? expires = reader.IsDBNull(expiresOrdinal) ? (DateTime?)null : reader.GetDateTime(expiresOrdinal);

            return MediaRightsRead.Row(license, credit, people, minor, release, uses, expires);
        }

        /// <summary>
        /// NULL reads as an empty string here and as null in ReadValue, so MediaRightsRead.Row
        /// never receives DBNull.
        /// </summary>
        private static string ReadText(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        private static object ReadValue(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : reader.GetValue(ordinal);
        }

        /// <summary>
        /// Upserts the rights row for a picture. The primary key on media_item_id makes this safe.
        /// </summary>
        public bool SaveRights(int itemId, MediaRights rights)
        {
            // The short overload always raises the change event after a successful save.
            return SaveRights(itemId, rights, notify: true);
        }

        /// <summary>
        /// Saves rights; with notify off the caller refreshes the list itself.
        /// </summary>
        public bool SaveRights(int itemId, MediaRights rights, bool notify)
        {
            // Reduces WriteRights to its Saved flag, dropping the failure message.
            return WriteRights(itemId, rights, notify).Saved;
        }

        /// <summary>
        /// Saves rights and reports the real database or read-back failure for staff.
        /// </summary>
        public MediaRightsWrite WriteRights(int itemId, MediaRights rights, bool notify)
        {
            // Every failure returns a MediaRightsWrite carrying a message for display instead of
            // throwing.
            if (itemId <= 0)
            {
                return MediaRightsWrite.Fail("The picture id was missing.");
            }

            if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                string connectFail = "The church database did not open, so media_rights was not written.";
                SimpleFileLogger.LogError(
                    connectFail + " Item " + itemId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".", null);
                return MediaRightsWrite.Fail(connectFail);
            }

            // The rights pass through MediaRightsRead.ReadBack first, and both the write and the
            // later comparison use this result, not the caller's object.
            MediaRights expected = MediaRightsRead.ReadBack(rights);
            bool saved = false;

            try
            {
                // The upsert keys on media_item_id, the primary key, so a second save for the same
                // item replaces every column of the existing row instead of adding another row.
                const string upsert = @"
                    INSERT INTO media_rights
                        (media_item_id, license, credit, people_shown, minor_shown, release_on_file, allowed_uses, expires_on)
                    VALUES
                        (@id, @license, @credit, @people, @minor, @release, @uses, @expires)
                    ON DUPLICATE KEY UPDATE
                        license = VALUES(license),
                        credit = VALUES(credit),
                        people_shown = VALUES(people_shown),
                        minor_shown = VALUES(minor_shown),
                        release_on_file = VALUES(release_on_file),
                        allowed_uses = VALUES(allowed_uses),
                        expires_on = VALUES(expires_on);";

                using (var command = new MySqlCommand(upsert, MelronorConnection))
                {
                        command.Parameters.AddWithValue("@id", itemId);
                        command.Parameters.AddWithValue("@license", expected.License);
                        command.Parameters.AddWithValue("@credit", expected.Credit ?? "");
                        command.Parameters.AddWithValue("@people", expected.PeopleShown ? 1 : 0);
                        command.Parameters.AddWithValue("@minor", expected.MinorShown ? 1 : 0);
                        command.Parameters.AddWithValue("@release", expected.ReleaseOnFile ? 1 : 0);
                        command.Parameters.AddWithValue("@uses", MediaTagText.Join(expected.AllowedUses));
                        // Only the date part of the expiry is stored, matching the DATE column;
                        // allowed uses are joined with the same helper as tag lists.
                        command.Parameters.AddWithValue("@expires",
                            expected.Expires.HasValue ? (object)expected.Expires.Value.Date : DBNull.Value);
                    command.ExecuteNonQuery();
                }

                // The row is read back on the same connection; a missing row or a License other
                // than the one written fails the save with a message that is also logged. Only
                // License is compared.
                const string readBack = @"
                    SELECT license, credit, people_shown, minor_shown, release_on_file, allowed_uses, expires_on
                    FROM media_rights WHERE media_item_id = @id;";

                using (var command = new MySqlCommand(readBack, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", itemId);
                    using (var reader = command.ExecuteReader())
                    {
                        MediaRights after = ReadLatestRights(reader);
                        if (after == null)
                        {
                            string noRow = "The rights row for item " + itemId.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                " was not found after the save.";
                            SimpleFileLogger.LogError(noRow, null);
                            return MediaRightsWrite.Fail(noRow);
                        }

                        if (!string.Equals(after.License, expected.License, StringComparison.Ordinal))
                        {
                            string mismatch = "media_rights stored " + after.License +
                                " for item " + itemId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".";
                            SimpleFileLogger.LogError(mismatch, null);
                            return MediaRightsWrite.Fail(mismatch);
                        }

                        // saved is set only when the read-back matches; the finally block then
                        // raises the Media change event after disconnecting, if notify is on.
                        saved = true;
                        SimpleFileLogger.LogInfo(
                            "Saved media rights " + after.License + " for item " +
                            itemId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
                        return MediaRightsWrite.Ok();
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not save media rights for item " + itemId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".",
                    ex);
                return MediaRightsWrite.Fail(ex.Message);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (saved && notify)
                {
                    AppDataChanged.Raise(AppDataArea.Media);
                }
            }
        }

        /// <summary>
        /// Rollback errors are logged and swallowed so the caller's own error handling and return
        /// value stay in charge; a null transaction is skipped.
        /// </summary>
        private static void TryRollback(MySqlTransaction transaction)
        {
            try
            {
                transaction?.Rollback();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error rolling back a media library change", ex);
            }
        }
    }
}
