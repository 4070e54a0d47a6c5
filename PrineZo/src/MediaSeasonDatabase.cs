/*
 * Keeps each church's season list and item-to-season tags in two MySQL tables, and caches the book
 * read back from them in memory, keyed by church. Save, SetTag and AddCatalogTags each bump a
 * shared generation counter and drop that church's cached book under a lock before connecting.
 * After writing, they re-read the whole book and cache it only if no other write bumped the
 * counter meanwhile, then raise Refreshed. Load captures the counter without bumping it. Each
 * database path connects with capped timeouts, creates the tables when absent and disconnects in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace PrineZo
{
    // Season tags belong to the church. Each church has its own season rows and
    // media item tags. Built-in seasons are seeded before any read or write, and
    // catalog writes only add tags, never remove them.
    public sealed class MediaSeasonDatabase : PrineZoDatabase
    {
        /// <summary>
        /// The unique (tenant_id, season_key) key allows one row per key per church; season_id only
        /// breaks sort_order ties when ReadBook orders the rows.
        /// </summary>
        public const string CreateSeasonSql = @"CREATE TABLE IF NOT EXISTS media_seasons (
            season_id INT NOT NULL AUTO_INCREMENT,
            tenant_id INT NOT NULL,
            season_key VARCHAR(40) NOT NULL,
            name VARCHAR(120) NOT NULL,
            hidden TINYINT NOT NULL DEFAULT 0,
            sort_order INT NOT NULL DEFAULT 0,
            built_in TINYINT NOT NULL DEFAULT 0,
            PRIMARY KEY (season_id),
            UNIQUE KEY media_season_slot (tenant_id, season_key)
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// The primary key over church, item and key makes a repeated INSERT IGNORE a no-op instead
        /// of an error or a duplicate tag.
        /// </summary>
        public const string CreateTagSql = @"CREATE TABLE IF NOT EXISTS media_season_tags (
            tenant_id INT NOT NULL,
            media_item_id INT NOT NULL,
            season_key VARCHAR(40) NOT NULL,
            PRIMARY KEY (tenant_id, media_item_id, season_key),
            KEY idx_media_season_tags_key (tenant_id, season_key)
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// SELECT FROM DUAL guarded by NOT EXISTS inserts zero or one row, so later seeding leaves
        /// a renamed or hidden built-in row as the church left it; fresh rows start visible with
        /// built_in set to 1.
        /// </summary>
        public const string InsertIfMissingSql = @"INSERT INTO media_seasons (tenant_id, season_key, name, hidden, sort_order, built_in)
            SELECT @tenant, @key, @name, 0, @sort, 1 FROM DUAL
            WHERE NOT EXISTS (
                SELECT 1 FROM media_seasons existing
                WHERE existing.tenant_id = @tenant AND existing.season_key = @key
            )";

        /// <summary>
        /// ConnectShort lowers both the connect timeout and the default command timeout to this
        /// many seconds; configured values already below it are kept.
        /// </summary>
        public const uint ShortConnectSeconds = 5;

        /// <summary>
        /// The cache, lock and generation counter are instance state, so every caller shares them
        /// through this single instance.
        /// </summary>
        public static MediaSeasonDatabase Instance => InstanceValue;

        private static readonly MediaSeasonDatabase InstanceValue = new MediaSeasonDatabase();

        // Does not touch the database. The cached book for the current church,
        // otherwise an unreached book.
        public MediaSeasonBook Current
        {
            get
            {
                int tenantId = TenantId();
                lock (_gate)
                {
                    // A stored null is treated as a miss.
                    if (_cache.TryGetValue(tenantId, out MediaSeasonBook cachedCurrent) && cachedCurrent != null)
                    {
                        return cachedCurrent;
                    }
                }

                // An unreached book is returned but never cached, so the next call still finds no
                // entry.
                return MediaSeasonBook.Unreached();
            }
        }

        /// <summary>
        /// Raised by Remember after a book is cached, outside the lock and on whichever thread ran
        /// the load or write; for the async methods that is a pool thread.
        /// </summary>
        public event Action Refreshed;

        public Task<MediaSeasonBook> LoadAsync()
        {
            int tenantId = TenantId();
            // A cache hit completes synchronously with no thread hop.
            if (TryCache(tenantId, out MediaSeasonBook cached) && cached != null)
            {
                return Task.FromResult(cached);
            }

            return Task.Run(() =>
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    // force skips Load's own cache check, since the cache was just checked here.
                    return Load(force: true);
                }
            });
        }

        /// <summary>
        /// The rows list is read later on the pool thread, not copied here.
        /// </summary>
        public Task<MediaSeasonSaveResult> SaveAsync(IReadOnlyList<MediaSeasonRow> rows)
        {
            return Task.Run(() =>
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    return Save(rows);
                }
            });
        }

        public Task<MediaSeasonSaveResult> AddCatalogTagsAsync(IReadOnlyList<CatalogSeasonPair> pairs)
        {
            return Task.Run(() =>
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    return AddCatalogTags(pairs);
                }
            });
        }

        /// <summary>
        /// on adds the tag to every listed item; off removes it.
        /// </summary>
        public Task<MediaSeasonSaveResult> SetTagAsync(IReadOnlyList<int> itemIds, string seasonKey, bool on)
        {
            return Task.Run(() =>
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    return SetTag(itemIds, seasonKey, on);
                }
            });
        }

        public MediaSeasonBook Load(bool force = false)
        {
            int tenantId = TenantId();
            // Without force, a cached book is returned and the database is not touched.
            if (!force && TryCache(tenantId, out MediaSeasonBook cached) && cached != null)
            {
                return cached;
            }

            int loadGeneration;
            lock (_gate)
            {
                // Captured before reading so that Remember discards this book if a write starts
                // while it is being read.
                loadGeneration = _generation;
            }

            if (!ConnectShort())
            {
                SimpleFileLogger.LogWarning("The church database could not be reached, so the media seasons were not loaded.");
                return MediaSeasonBook.Unreached();
            }

            try
            {
                EnsureOn(MelronorConnection);
                // Seeding on each uncached load gives a new church its built-in rows before its
                // first read.
                SeedBuiltIn(tenantId);
                MediaSeasonBook fresh = ReadBook(tenantId);
                Remember(tenantId, fresh, loadGeneration);
                return fresh;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the media seasons.", exception);
                // Errors are logged and reported as an unreached book rather than thrown.
                return MediaSeasonBook.Unreached();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A null connection is ignored; both tables are created with IF NOT EXISTS, so calling
        /// this on every connection is harmless once they exist.
        /// </summary>
        public void EnsureOn(MySqlConnector.MySqlConnection connection)
        {
            if (connection == null)
            {
                return;
            }

            using (MySqlConnector.MySqlCommand create = new MySqlConnector.MySqlCommand(CreateSeasonSql, connection))
            {
                TryEnsureTable(create);
            }

            using MySqlConnector.MySqlCommand createTags = new MySqlConnector.MySqlCommand(CreateTagSql, connection);
            TryEnsureTable(createTags);
        }

        // Built-ins always have rows before rename/hide, so a church can change
        // "Christmas" without inventing another Christmas.
        private MediaSeasonSaveResult Save(IReadOnlyList<MediaSeasonRow> rows)
        {
            int tenantId = TenantId();
            int generation;
            lock (_gate)
            {
                // Bumping the counter and dropping the entry before connecting means that even
                // when the connection fails, the stale book is gone and any load already in flight
                // will not cache its result.
                generation = ++_generation;
                _cache.Remove(tenantId);
            }

            if (!ConnectShort())
            {
                // The cache is already cleared, so the next Load re-reads from the database.
                return MediaSeasonSaveResult.Unreachable;
            }

            try
            {
                EnsureOn(MelronorConnection);
                SeedBuiltIn(tenantId);

                foreach (MediaSeasonRow row in rows ?? Array.Empty<MediaSeasonRow>())
                {
                    string key = (row.Key ?? string.Empty).Trim();
                    // Blank keys and "all" in any case, after trimming, are skipped; " All " trims
                    // to "All" and is skipped.
                    if (key.Length == 0 || key.Equals("all", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    int changed;
                    using (MySqlConnector.MySqlCommand update = new MySqlConnector.MySqlCommand(@"UPDATE media_seasons
                        SET name = @name, hidden = @hidden
                        WHERE tenant_id = @tenant AND season_key = @key", MelronorConnection))
                    {
                        // TrimName substitutes a fallback name when the given one is blank and
                        // cuts it to the column width.
                        update.Parameters.AddWithValue("@name", TrimName(row.Name, key));
                        update.Parameters.AddWithValue("@hidden", row.Hidden ? 1 : 0);
                        update.Parameters.AddWithValue("@tenant", tenantId);
                        update.Parameters.AddWithValue("@key", key);
                        changed = update.ExecuteNonQuery();
                    }

                    // A row the update did not match is inserted only when it is not built-in, as
                    // a custom row with built_in 0 and the caller's sort value; built-in rows are
                    // never inserted here.
                    if (changed <= 0 && !row.BuiltIn)
                    {
                        using MySqlConnector.MySqlCommand insert = new MySqlConnector.MySqlCommand(@"INSERT INTO media_seasons (tenant_id, season_key, name, hidden, sort_order, built_in)
                        VALUES (@tenant, @key, @name, @hidden, @sort, 0)", MelronorConnection);
                        insert.Parameters.AddWithValue("@tenant", tenantId);
                        insert.Parameters.AddWithValue("@key", key);
                        insert.Parameters.AddWithValue("@name", TrimName(row.Name, key));
                        insert.Parameters.AddWithValue("@hidden", row.Hidden ? 1 : 0);
                        insert.Parameters.AddWithValue("@sort", row.Sort);
                        insert.ExecuteNonQuery();
                    }
                }

                // The book is re-read once after all rows are written, not after each one.
                MediaSeasonBook fresh = ReadBook(tenantId);
                Remember(tenantId, fresh, generation);
                return MediaSeasonSaveResult.Saved;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not save the media seasons.", exception);
                // Connection-type failures map to Unreachable and everything else to Failed, so
                // callers can tell "try again later" from a real error.
                return DatabaseUnreachable.Is(exception) ? MediaSeasonSaveResult.Unreachable : MediaSeasonSaveResult.Failed;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private MediaSeasonSaveResult SetTag(IReadOnlyList<int> itemIds, string seasonKey, bool on)
        {
            string key = (seasonKey ?? string.Empty).Trim();
            // Blank, "all" and "anytime" return Failed before the cache or counter is touched; any
            // other key, custom ones included, is used as given.
            if (key.Length == 0
                || key.Equals("all", StringComparison.OrdinalIgnoreCase)
                || key.Equals("anytime", StringComparison.OrdinalIgnoreCase))
            {
                return MediaSeasonSaveResult.Failed;
            }

            int tenantId = TenantId();
            int generation;
            lock (_gate)
            {
                generation = ++_generation;
                _cache.Remove(tenantId);
            }

            if (!ConnectShort())
            {
                return MediaSeasonSaveResult.Unreachable;
            }

            try
            {
                // Unlike Save and AddCatalogTags, this path does not seed built-ins.
                EnsureOn(MelronorConnection);
                foreach (int itemId in itemIds ?? Array.Empty<int>())
                {
                    // Non-positive item ids are skipped without failing the rest.
                    if (itemId <= 0)
                    {
                        continue;
                    }

                    // INSERT IGNORE lets an already-present tag pass without error, and DELETE of
                    // an absent tag simply affects no rows, so repeating either call is harmless.
                    string sql = on
                        ? "INSERT IGNORE INTO media_season_tags (tenant_id, media_item_id, season_key) VALUES (@tenant, @item, @key)"
                        : "DELETE FROM media_season_tags WHERE tenant_id = @tenant AND media_item_id = @item AND season_key = @key";
                    using MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(sql, MelronorConnection);
                    command.Parameters.AddWithValue("@tenant", tenantId);
                    command.Parameters.AddWithValue("@item", itemId);
                    command.Parameters.AddWithValue("@key", key);
                    command.ExecuteNonQuery();
                }

                // The whole book is re-read so the cached tags match the table after this batch.
                MediaSeasonBook fresh = ReadBook(tenantId);
                Remember(tenantId, fresh, generation);
                return MediaSeasonSaveResult.Saved;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not tag a media season.", exception);
                return DatabaseUnreachable.Is(exception) ? MediaSeasonSaveResult.Unreachable : MediaSeasonSaveResult.Failed;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private void SeedBuiltIn(int tenantId)
        {
            // The built-in list's order becomes sort_order: the first entry gets 0, the second 1,
            // and so on.
            IReadOnlyList<MediaSeasonRow> builtIns = ChurchSeasonRules.BuiltInRows();
            for (int index = 0; index < builtIns.Count; index++)
            {
                using MySqlConnector.MySqlCommand insert = new MySqlConnector.MySqlCommand(InsertIfMissingSql, MelronorConnection);
                insert.Parameters.AddWithValue("@tenant", tenantId);
                insert.Parameters.AddWithValue("@key", builtIns[index].Key);
                insert.Parameters.AddWithValue("@name", builtIns[index].Name);
                insert.Parameters.AddWithValue("@sort", index);
                insert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the church's season rows ordered by sort_order then season_id, then groups the tag
        /// rows by item into arrays; items with no tags have no dictionary entry.
        /// </summary>
        private MediaSeasonBook ReadBook(int tenantId)
        {
            var rows = new List<MediaSeasonRow>();
            using (MySqlConnector.MySqlCommand select = new MySqlConnector.MySqlCommand(@"SELECT season_key, name, hidden, built_in, sort_order
                FROM media_seasons WHERE tenant_id = @tenant ORDER BY sort_order, season_id", MelronorConnection))
            {
                select.Parameters.AddWithValue("@tenant", tenantId);
                using MySqlConnector.MySqlDataReader reader = select.ExecuteReader();
                while (reader.Read())
                {
                    rows.Add(new MediaSeasonRow(
                        reader.GetString("season_key"),
                        reader.GetString("name"),
                        reader.GetInt32("hidden") != 0,
                        reader.GetInt32("built_in") != 0,
                        reader.GetInt32("sort_order")));
                }
            }

            var rawTags = new Dictionary<int, List<string>>();
            using (MySqlConnector.MySqlCommand select = new MySqlConnector.MySqlCommand(@"SELECT media_item_id, season_key FROM media_season_tags WHERE tenant_id = @tenant", MelronorConnection))
            {
                select.Parameters.AddWithValue("@tenant", tenantId);
                using MySqlConnector.MySqlDataReader reader = select.ExecuteReader();
                while (reader.Read())
                {
                    int itemId = reader.GetInt32("media_item_id");
                    if (!rawTags.TryGetValue(itemId, out List<string> keys))
                    {
                        keys = new List<string>();
                        rawTags[itemId] = keys;
                    }

                    keys.Add(reader.GetString("season_key"));
                }
            }

            // Capacity matches the item count since each grouped item becomes one entry.
            var tags = new Dictionary<int, string[]>(rawTags.Count);
            foreach (KeyValuePair<int, List<string>> bucket in rawTags)
            {
                tags[bucket.Key] = bucket.Value.ToArray();
            }

            // The true flag marks the book reached, which Remember requires before caching it.
            return new MediaSeasonBook(true, rows, tags);
        }

        /// <summary>
        /// Falls back from the trimmed name to ChurchSeasonRules.EnglishName(key), then to the key
        /// itself, and cuts the result to 120 characters to fit the name column; a 130-character
        /// name keeps its first 120.
        /// </summary>
        private static string TrimName(string name, string key)
        {
            string trimmed = (name ?? string.Empty).Trim();
            if (trimmed.Length == 0)
            {
                trimmed = ChurchSeasonRules.EnglishName(key);
            }

            if (trimmed.Length == 0)
            {
                trimmed = key;
            }

            return trimmed.Length <= 120 ? trimmed : trimmed.Substring(0, 120);
        }

        private bool TryCache(int tenantId, out MediaSeasonBook book)
        {
            // May report success with a null book, so callers check for null as well.
            lock (_gate)
            {
                return _cache.TryGetValue(tenantId, out book);
            }
        }

        /// <summary>
        /// Caches only when the counter still equals the captured value. For example, a load
        /// captures 4, a Save bumps it to 5 during the read, and the load's book is dropped while
        /// the Save's is kept.
        /// </summary>
        private void Remember(int tenantId, MediaSeasonBook book, int generation)
        {
            bool changed = false;
            lock (_gate)
            {
                if (generation == _generation && book.Reached)
                {
                    _cache[tenantId] = book;
                    changed = true;
                }
            }

            if (changed)
            {
                Refreshed?.Invoke();
            }
        }

        /// <summary>
        /// Read on every call, so switching the active church changes which cache entry and which
        /// rows are used.
        /// </summary>
        private static int TenantId()
        {
            return ChurchTenantService.Instance.ActiveTenantId;
        }

        // Catalog derivation path: only built-in keys, each item and key once,
        // written with INSERT IGNORE so existing tags are never cleared.
        private MediaSeasonSaveResult AddCatalogTags(IReadOnlyList<CatalogSeasonPair> pairs)
        {
            var unique = new List<CatalogSeasonPair>();
            // Deduplicates on item id plus the canonical built-in key, so two pairs for item 7
            // whose keys differ only in case or surrounding spaces produce a single insert.
            var seenPairs = new HashSet<string>(StringComparer.Ordinal);
            foreach (CatalogSeasonPair pair in pairs ?? Array.Empty<CatalogSeasonPair>())
            {
                string key = TaggableKey(pair.Key);
                if (pair.ItemId > 0 && key != null && seenPairs.Add(pair.ItemId + "\n" + key))
                {
                    unique.Add(new CatalogSeasonPair(pair.ItemId, key));
                }
            }

            // Nothing taggable returns Saved without connecting, bumping the counter or clearing
            // the cache.
            if (unique.Count == 0)
            {
                return MediaSeasonSaveResult.Saved;
            }

            int tenantId = TenantId();
            int generation;
            lock (_gate)
            {
                generation = ++_generation;
                _cache.Remove(tenantId);
            }

            if (!ConnectShort())
            {
                return MediaSeasonSaveResult.Unreachable;
            }

            try
            {
                EnsureOn(MelronorConnection);
                // Seeding keeps built-in season rows present for the keys being tagged.
                SeedBuiltIn(tenantId);
                foreach (CatalogSeasonPair pair in unique)
                {
                    using MySqlConnector.MySqlCommand insert = new MySqlConnector.MySqlCommand(@"INSERT IGNORE INTO media_season_tags (tenant_id, media_item_id, season_key)
                    VALUES (@tenant, @item, @key)", MelronorConnection);
                    insert.Parameters.AddWithValue("@tenant", tenantId);
                    insert.Parameters.AddWithValue("@item", pair.ItemId);
                    insert.Parameters.AddWithValue("@key", pair.Key);
                    insert.ExecuteNonQuery();
                }

                MediaSeasonBook fresh = ReadBook(tenantId);
                Remember(tenantId, fresh, generation);
                return MediaSeasonSaveResult.Saved;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not add catalog season tags.", exception);
                return DatabaseUnreachable.Is(exception) ? MediaSeasonSaveResult.Unreachable : MediaSeasonSaveResult.Failed;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // A picker value becomes a church tag only when it is a real built-in
        // other than "anytime".
        private static string TaggableKey(string raw)
        {
            // Returns the built-in list's own spelling rather than the raw input, and null when
            // nothing matches.
            string trimmed = (raw ?? string.Empty).Trim();
            foreach (string key in ChurchSeasonRules.BuiltInKeys)
            {
                if (key.Equals("anytime", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (key.Equals(trimmed, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }

            return null;
        }

        // Caps the connect and command timeouts at five seconds. Every caller
        // ends in DisconnectFromMySqlDatabase.
        private bool ConnectShort()
        {
            try
            {
                string prepared = PrepareConnectionString(ConnectionAuthorization);
                // When preparation yields a blank string, the raw authorization is passed through
                // with no timeout caps.
                if (string.IsNullOrWhiteSpace(prepared))
                {
                    return ConnectToMySqlDatabase(ConnectionAuthorization);
                }

                var builder = new MySqlConnector.MySqlConnectionStringBuilder(prepared);
                // Only lowers the timeout: a configured 30 becomes 5 and a configured 3 stays 3.
                if (builder.ConnectionTimeout > ShortConnectSeconds)
                {
                    builder.ConnectionTimeout = ShortConnectSeconds;
                }

                if (builder.DefaultCommandTimeout > ShortConnectSeconds)
                {
                    builder.DefaultCommandTimeout = ShortConnectSeconds;
                }

                return ConnectToMySqlDatabase(builder.ConnectionString);
            }
            catch (Exception exception)
            {
                // Only the message is logged; callers treat false as unreachable.
                SimpleFileLogger.LogWarning($"The media season database could not be opened. {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// Guards both _cache and _generation; every read and write of either takes this lock.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Keyed by church id; entries exist only for books that were reached and not superseded.
        /// </summary>
        private readonly Dictionary<int, MediaSeasonBook> _cache = new Dictionary<int, MediaSeasonBook>();
        /// <summary>
        /// One counter for all churches, so a write for one church also stops in-flight loads for
        /// any other church from caching their results.
        /// </summary>
        private int _generation;
    }
}
