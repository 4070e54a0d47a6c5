/*
 * Stores Restricted Documents in MySQL tables that it creates itself. It answers each call by
 * first loading a snapshot (Vault) of roles, categories, documents, grants and version details
 * without file bytes, then asking RestrictedDocumentRules whether the actor may act. Load opens
 * the shared connection, reads and closes it; ReadFile fetches the bytes of a file only after a
 * check has passed. Every change runs through Write inside one transaction, so a row, its grants,
 * its version and its log entry are saved together or not at all. EnsureSchema runs before Load,
 * Write and Audit, and remembers its success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Restricted Documents kept in the church database: categories with their role grants, documents
/// with every uploaded version, and the access log. Every decision is taken by
/// <see cref="RestrictedDocumentRules"/>, the same way <see cref="RestrictedDocumentLibrary"/> takes
/// it for the sample vault. The tables are ours, so this class makes them at first use.
/// </summary>
public sealed class RestrictedDocumentDatabase : PrineZoDatabase, IRestrictedDocumentStore
{
    /// <summary>
    /// The one shared store; `new` hides the base class's Instance with this type.
    /// </summary>
    public static new RestrictedDocumentDatabase Instance { get; } = new RestrictedDocumentDatabase();

    /// <summary>
    /// Serializes EnsureSchema, so two first calls do not both create tables and default
    /// categories.
    /// </summary>
    private readonly object _gate = new object();
    /// <summary>
    /// Set only after a full successful setup, so a failed attempt is tried again on the next call.
    /// </summary>
    private bool _ready;

    /// <summary>
    /// One category row, with its grants attached later by ReadGrants.
    /// </summary>
    private sealed class StoredCategory
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
        public bool AllowPrinting { get; init; }
        public List<RestrictedGrant> Grants { get; } = new();
    }

    /// <summary>
    /// One document row; its grants and version details are attached after all documents are read.
    /// </summary>
    private sealed class StoredDocument
    {
        public int Id { get; init; }
        public int CategoryId { get; init; }
        public string Title { get; init; } = "";
        public string Notes { get; init; } = "";
        public DateTime? ReviewOn { get; init; }
        public bool Watermark { get; init; }
        public bool OverrideAccess { get; init; }
        public bool? OverridePrinting { get; init; }
        public int ViewerScope { get; init; }
        /// <summary>
        /// Parsed from the comma-separated viewer_roles column and cleaned by the rules.
        /// </summary>
        public int[] ViewerRoleIds { get; init; } = Array.Empty<int>();
        public List<RestrictedGrant> Grants { get; } = new();
        public List<RestrictedVersionRow> Versions { get; } = new();
        /// <summary>
        /// The highest version number, or 0 with no versions. With versions 1, 2 and 3 it is 3, so
        /// ReplaceDocument saves 4 next.
        /// </summary>
        public int Latest => Versions.Count == 0 ? 0 : Versions.Max(version => version.Number);
    }

    /// <summary>The whole vault without file contents, read in one go for one decision.</summary>
    private sealed class Vault
    {
        public List<RestrictedRoleChoice> Roles { get; } = new();
        public List<StoredCategory> Categories { get; } = new();
        public List<StoredDocument> Documents { get; } = new();

        /// <summary>
        /// Linear lookups; each answers null when no row has the id.
        /// </summary>
        public StoredCategory? CategoryOf(int id) => Categories.FirstOrDefault(category => category.Id == id);
        public StoredDocument? Find(int id) => Documents.FirstOrDefault(document => document.Id == id);

        /// <summary>A document whose category is gone gets no category grants and printing off.</summary>
        public RestrictedAccess AccessOf(StoredDocument document)
        {
            // Bundles the document's own override flags, grants and audience with its category's
            // printing switch and grants, leaving every decision to the rules.
            var category = CategoryOf(document.CategoryId);
            return new RestrictedAccess
            {
                OverrideAccess = document.OverrideAccess,
                OverridePrinting = document.OverridePrinting,
                CategoryPrinting = category?.AllowPrinting ?? false,
                CategoryGrants = category?.Grants ?? new List<RestrictedGrant>(),
                DocumentGrants = document.Grants,
                ViewerScope = document.ViewerScope,
                ViewerRoleIds = document.ViewerRoleIds
            };
        }

        public bool CanSee(RestrictedActor actor, StoredDocument document) =>
            RestrictedDocumentRules.CanView(actor, AccessOf(document));

        /// <summary>Changing needs both view and manage rights.</summary>
        public bool CanChange(RestrictedActor actor, StoredDocument document)
        {
            var access = AccessOf(document);
            // Both checks use the same access bundle, so an actor who manages but cannot view is
            // refused.
            return RestrictedDocumentRules.CanView(actor, access) && RestrictedDocumentRules.CanManage(actor, access);
        }

        public IReadOnlyList<string> RoleNames(IReadOnlyList<int> roleIds)
        {
            // Ids are cleaned first, then mapped to names. An unknown role or a role with a blank
            // name is skipped, so ids 3 and 99 give one name when role 99 is gone.
            var names = new List<string>();
            foreach (var id in RestrictedDocumentRules.CleanViewerRoles(roleIds))
            {
                var role = Roles.FirstOrDefault(item => item.Id == id);
                if (role != null && role.Name.Length > 0) names.Add(role.Name);
            }
            return names;
        }

        /// <summary>Trustees, Deacons and Staff may view; Staff may also manage.</summary>
        public List<RestrictedGrant> DefaultGrants()
        {
            var grants = new List<RestrictedGrant>();
            foreach (var role in Roles)
            {
                // Names are matched case-insensitively against the roles table; a default role
                // missing from that table gets no grant.
                var viewer = RestrictedDocumentRules.DefaultViewRoles.Any(name => name.Equals(role.Name, StringComparison.OrdinalIgnoreCase));
                var manager = RestrictedDocumentRules.DefaultManageRole.Equals(role.Name, StringComparison.OrdinalIgnoreCase);
                if (!viewer && !manager) continue;
                // A manager grant also sets CanView, matching the rule that manage carries view.
                grants.Add(new RestrictedGrant { RoleId = role.Id, RoleName = role.Name, CanView = true, CanManage = manager });
            }
            return grants;
        }

        public RestrictedDocumentRow ToRow(RestrictedActor actor, StoredDocument document)
        {
            var access = AccessOf(document);
            // The row shows the newest version's file; a document without versions shows version 0
            // and empty file fields.
            var latest = document.Versions.OrderByDescending(item => item.Number).FirstOrDefault();
            return new RestrictedDocumentRow
            {
                Id = document.Id,
                CategoryId = document.CategoryId,
                CategoryName = CategoryOf(document.CategoryId)?.Name ?? "",
                Title = document.Title,
                Notes = document.Notes,
                ReviewOn = document.ReviewOn,
                Watermark = document.Watermark,
                OverrideAccess = document.OverrideAccess,
                OverridePrinting = document.OverridePrinting,
                AllowPrinting = RestrictedDocumentRules.PrintingAllowed(access),
                CanManage = RestrictedDocumentRules.CanManage(actor, access),
                ReviewDue = RestrictedDocumentRules.ReviewDue(document.ReviewOn, DateTime.Today),
                CurrentVersion = latest?.Number ?? 0,
                FileName = latest?.FileName ?? "",
                MimeType = latest?.MimeType ?? "",
                ViewerScope = RestrictedDocumentRules.NormalizeScope(document.ViewerScope),
                ViewerRoleIds = document.ViewerRoleIds.ToArray(),
                ViewerRoleNames = RoleNames(document.ViewerRoleIds)
            };
        }
    }

    /// <summary>Builds the tables once; a fresh vault starts with the default categories.</summary>
    public bool EnsureSchema()
    {
        // The whole setup runs under the lock; later callers see _ready and return at once.
        lock (_gate)
        {
            if (_ready) return true;
            // A failed connection answers false and leaves _ready unset, so the next call tries
            // again.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // CREATE TABLE IF NOT EXISTS makes each statement harmless to run against existing
                // tables.
                foreach (var create in new[]
                {
                    @"CREATE TABLE IF NOT EXISTS restricted_categories (
                        category_id INT AUTO_INCREMENT PRIMARY KEY,
                        name VARCHAR(100) NOT NULL,
                        allow_printing TINYINT(1) NOT NULL DEFAULT 0
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    @"CREATE TABLE IF NOT EXISTS restricted_category_grants (
                        category_id INT NOT NULL,
                        role_id INT NOT NULL,
                        can_view TINYINT(1) NOT NULL DEFAULT 0,
                        can_manage TINYINT(1) NOT NULL DEFAULT 0,
                        PRIMARY KEY (category_id, role_id)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    @"CREATE TABLE IF NOT EXISTS restricted_documents (
                        document_id INT AUTO_INCREMENT PRIMARY KEY,
                        category_id INT NOT NULL,
                        title VARCHAR(255) NOT NULL,
                        notes TEXT NULL,
                        review_on DATE NULL,
                        watermark TINYINT(1) NOT NULL DEFAULT 0,
                        override_access TINYINT(1) NOT NULL DEFAULT 0,
                        override_printing TINYINT(1) NULL,
                        viewer_scope INT NOT NULL DEFAULT 0,
                        viewer_roles VARCHAR(1000) NOT NULL DEFAULT ''
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    @"CREATE TABLE IF NOT EXISTS restricted_document_grants (
                        document_id INT NOT NULL,
                        role_id INT NOT NULL,
                        can_view TINYINT(1) NOT NULL DEFAULT 0,
                        can_manage TINYINT(1) NOT NULL DEFAULT 0,
                        PRIMARY KEY (document_id, role_id)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    @"CREATE TABLE IF NOT EXISTS restricted_document_versions (
                        document_id INT NOT NULL,
                        version_no INT NOT NULL,
                        file_name VARCHAR(255) NOT NULL,
                        mime_type VARCHAR(120) NOT NULL,
                        file_size BIGINT NOT NULL,
                        file_data LONGBLOB NOT NULL,
                        uploaded_by VARCHAR(100) NOT NULL,
                        uploaded_at DATETIME NOT NULL,
                        PRIMARY KEY (document_id, version_no)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    @"CREATE TABLE IF NOT EXISTS restricted_document_audit (
                        audit_id INT AUTO_INCREMENT PRIMARY KEY,
                        occurred_at DATETIME NOT NULL,
                        user_id INT NOT NULL,
                        user_name VARCHAR(100) NOT NULL,
                        action VARCHAR(20) NOT NULL,
                        document_id INT NOT NULL,
                        document_title VARCHAR(255) NOT NULL,
                        version_no INT NOT NULL,
                        detail VARCHAR(500) NOT NULL
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;"
                })
                {
                    using var command = new MySqlCommand(create, MelronorConnection);
                    TryEnsureTable(command);
                }

                // A vault that holds no category and has never been used gets the default ones.
                using (var used = new MySqlCommand(
                    "SELECT (SELECT COUNT(*) FROM restricted_categories) + (SELECT COUNT(*) FROM restricted_document_audit)", MelronorConnection))
                {
                    // The sum is zero only when both tables are empty. A vault whose categories
                    // were all deleted but which has log entries therefore gets no defaults back.
                    if (Convert.ToInt64(used.ExecuteScalar()) == 0)
                    {
                        // A temporary vault supplies only the roles, from which the default grants
                        // are derived.
                        var vault = new Vault();
                        ReadRoles(vault);
                        var grants = vault.DefaultGrants();
                        foreach (var name in RestrictedDocumentRules.DefaultCategories)
                        {
                            // With no transaction, each insert stands alone; a failure part way
                            // leaves the categories already made.
                            int id = InsertCategory(null, name, false);
                            SaveGrants(null, "restricted_category_grants", "category_id", id, grants);
                        }
                    }
                }
                // Reached only when every table and the default categories are in place.
                _ready = true;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not prepare the restricted documents tables.", ex);
                return false;
            }
            finally
            {
                // The connection is closed on success too, so Load and Write can open it again
                // afterwards.
                DisconnectFromMySqlDatabase();
            }
        }
    }

    public bool EnsureReady(out string error)
    {
        error = "";
        if (EnsureSchema()) return true;
        // Any setup failure is reported with the rules' generic failure message.
        error = RestrictedDocumentRules.Failed;
        return false;
    }

    /// <summary>The signed-in person's name as the people list has it; the sign-in name otherwise.</summary>
    public string DisplayName(RestrictedActor actor)
    {
        // A null actor gives an empty name.
        if (actor == null) return "";
        // No database lookup is made for an actor without a user id or when the connection fails.
        if (actor.UserId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return actor.Name;
        try
        {
            using var command = new MySqlCommand(
                "SELECT p.FirstName, p.LastName, p.PreferredName FROM users u JOIN people p ON p.PersonId = u.person_id WHERE u.user_id = @user LIMIT 1",
                MelronorConnection);
            command.Parameters.AddWithValue("@user", actor.UserId);
            using var reader = command.ExecuteReader();
            if (!reader.Read()) return actor.Name;
            string preferred = Text(reader, 2).Trim();
            // The preferred name replaces the first name. With no preferred name, first name A and
            // last name B, the result is "A B"; if all are blank, the sign-in name is used.
            string name = ((preferred.Length > 0 ? preferred : Text(reader, 0).Trim()) + " " + Text(reader, 1).Trim()).Trim();
            return name.Length > 0 ? name : actor.Name;
        }
        catch (Exception ex)
        {
            // Read errors fall back to the sign-in name, so a name can always be shown.
            SimpleFileLogger.LogWarning("The name of the signed-in person could not be read for restricted documents.", ex);
            return actor.Name;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Empty when the vault cannot be loaded.
    /// </summary>
    public IReadOnlyList<RestrictedRoleChoice> Roles() => Load()?.Roles.ToArray() ?? Array.Empty<RestrictedRoleChoice>();

    public IReadOnlyList<RestrictedCategoryRow> Categories(RestrictedActor actor)
    {
        var vault = Load();
        var rows = new List<RestrictedCategoryRow>();
        if (vault == null) return rows;
        // Categories are listed by name, ignoring case, in the current culture.
        foreach (var category in vault.Categories.OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase))
        {
            // A category also shows when the actor can see at least one document in it, even
            // without a category grant; the rules decide how this counts.
            var hasDocuments = vault.Documents.Any(document => document.CategoryId == category.Id && vault.CanSee(actor, document));
            if (!RestrictedDocumentRules.CanSeeCategory(actor, category.Grants, hasDocuments)) continue;
            rows.Add(new RestrictedCategoryRow
            {
                Id = category.Id,
                Name = category.Name,
                AllowPrinting = category.AllowPrinting,
                CanEdit = RestrictedDocumentRules.CanEditCategory(actor, category.Grants)
            });
        }
        return rows;
    }

    public IReadOnlyList<RestrictedDocumentRow> Documents(RestrictedActor actor, int categoryId, string search, RestrictedAudienceFilter audience = RestrictedAudienceFilter.Any)
    {
        var vault = Load();
        var rows = new List<RestrictedDocumentRow>();
        if (vault == null) return rows;
        var text = (search ?? string.Empty).Trim();
        foreach (var document in vault.Documents.OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase))
        {
            // A search covers every category the actor can see.
            if (categoryId > 0 && text.Length == 0 && document.CategoryId != categoryId) continue;
            if (!vault.CanSee(actor, document)) continue;
            // The audience filter is applied after the view check, so it only narrows documents
            // the actor may already see.
            if (!RestrictedDocumentRules.MatchesAudience(document.ViewerScope, audience)) continue;
            // The search matches titles only, as a case-insensitive substring; notes are not
            // searched.
            if (text.Length > 0 && document.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0) continue;
            rows.Add(vault.ToRow(actor, document));
        }
        return rows;
    }

    public RestrictedDocumentRow? Document(RestrictedActor actor, int id)
    {
        var vault = Load();
        var document = vault?.Find(id);
        // Answers null both for a missing document and for one the actor cannot see, so the two
        // cases look the same.
        return document == null || !vault!.CanSee(actor, document) ? null : vault.ToRow(actor, document);
    }

    public IReadOnlyList<RestrictedVersionRow> Versions(RestrictedActor actor, int documentId)
    {
        var vault = Load();
        var document = vault?.Find(documentId);
        if (document == null || !vault!.CanSee(actor, document)) return Array.Empty<RestrictedVersionRow>();
        // Newest version first.
        return document.Versions.OrderByDescending(version => version.Number).ToArray();
    }

    public IReadOnlyList<RestrictedGrant> CategoryGrants(RestrictedActor actor, int categoryId)
    {
        var category = Load()?.CategoryOf(categoryId);
        // Grants are shown only to someone who may edit the category; anyone else gets an empty
        // list.
        return category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants)
            ? Array.Empty<RestrictedGrant>()
            : category.Grants.ToArray();
    }

    public IReadOnlyList<RestrictedGrant> DocumentGrants(RestrictedActor actor, int documentId)
    {
        var vault = Load();
        var document = vault?.Find(documentId);
        // A document's grants need both view and manage rights on it.
        return document == null || !vault!.CanChange(actor, document)
            ? Array.Empty<RestrictedGrant>()
            : document.Grants.ToArray();
    }

    public bool TryPrepare(RestrictedActor actor, int documentId, int version, string action, out RestrictedFileResult? file, out string error)
    {
        file = null;
        // The error starts as Denied, so a missing document or version also reports Denied unless
        // a later step overwrites it.
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var document = vault?.Find(documentId);
        if (document == null) return false;
        var access = vault!.AccessOf(document);
        if (!RestrictedDocumentRules.CanView(actor, access)) return false;
        // The action, for example printing, is checked separately so a viewer who may not print
        // gets PrintingOff instead of Denied.
        if (!RestrictedDocumentRules.Allows(actor, access, action))
        {
            error = RestrictedDocumentRules.PrintingOff;
            return false;
        }
        // Zero or less means the latest version.
        var record = version <= 0
            ? document.Versions.OrderByDescending(item => item.Number).FirstOrDefault()
            : document.Versions.FirstOrDefault(item => item.Number == version);
        if (record == null) return false;
        // The bytes come from a second, separate connection only after every check has passed; a
        // missing blob reports Failed.
        byte[]? data = ReadFile(document.Id, record.Number);
        if (data == null)
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        file = new RestrictedFileResult
        {
            Data = data,
            FileName = record.FileName,
            MimeType = record.MimeType,
            Watermark = document.Watermark,
            Version = record.Number,
            Title = document.Title
        };
        return true;
    }

    public bool Log(RestrictedActor actor, int documentId, int version, string action, string detail)
    {
        var vault = Load();
        if (vault == null) return false;
        var document = vault.Find(documentId);
        // A delete is always logged, even where the action rule would refuse it.
        if (document != null && !RestrictedDocumentRules.Allows(actor, vault.AccessOf(document), action)
            && !string.Equals(action, RestrictedDocumentRules.ActionDelete, StringComparison.OrdinalIgnoreCase))
            return false;
        // Actors without a user id are never logged.
        if (actor.UserId <= 0) return false;
        return Write(transaction => AddLog(transaction, actor, documentId, document?.Title ?? "", version, action, detail ?? ""));
    }

    public int AddCategory(RestrictedActor actor, string name, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        if (vault == null) return 0;
        // Counts manage rights granted on any category, judged with category grants alone.
        bool anyManage = vault.Categories.Any(category =>
            RestrictedDocumentRules.CanManage(actor, new RestrictedAccess { CategoryGrants = category.Grants }));
        // Adding a category needs a user id and one of three rights: admin, the log right, or
        // manage rights on some category.
        if (actor.UserId <= 0 || (!actor.IsAdmin && !actor.CanViewLog && !anyManage)) return 0;
        var title = CleanName(name);
        if (title.Length == 0)
        {
            error = RestrictedDocumentRules.NeedTitle;
            return 0;
        }
        // Names are compared ignoring case against the loaded snapshot, so "Finance" and "finance"
        // count as duplicates.
        if (vault.Categories.Any(category => category.Name.Equals(title, StringComparison.OrdinalIgnoreCase)))
        {
            error = RestrictedDocumentRules.Duplicate;
            return 0;
        }
        int id = 0;
        if (!Write(transaction =>
            {
                id = InsertCategory(transaction, title, false);
                // The new category gets the default role grants, not a grant for the actor who
                // made it.
                SaveGrants(transaction, "restricted_category_grants", "category_id", id, vault.DefaultGrants());
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return 0;
        }
        error = "";
        return id;
    }

    public bool SaveCategory(RestrictedActor actor, int id, string name, bool allowPrinting, IReadOnlyList<RestrictedGrant> grants, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var category = vault?.CategoryOf(id);
        if (category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants)) return false;
        var title = CleanName(name);
        if (title.Length == 0)
        {
            error = RestrictedDocumentRules.NeedTitle;
            return false;
        }
        // The category being renamed is excluded, so changing only the case of its own name is
        // allowed.
        if (vault!.Categories.Any(item => item.Id != id && item.Name.Equals(title, StringComparison.OrdinalIgnoreCase)))
        {
            error = RestrictedDocumentRules.Duplicate;
            return false;
        }
        if (!Write(transaction =>
            {
                Execute(transaction, "UPDATE restricted_categories SET name = @name, allow_printing = @printing WHERE category_id = @id",
                    ("@name", title), ("@printing", allowPrinting), ("@id", id));
                // SaveGrants replaces the whole grant list, so any role left out of the list loses
                // its grant.
                SaveGrants(transaction, "restricted_category_grants", "category_id", id, CleanGrants(grants));
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        return true;
    }

    public bool DeleteCategory(RestrictedActor actor, int id, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var category = vault?.CategoryOf(id);
        if (category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants)) return false;
        // Only an empty category goes, counting documents this actor cannot see.
        if (vault!.Documents.Any(document => document.CategoryId == id))
        {
            error = RestrictedDocumentRules.NotEmpty;
            return false;
        }
        if (!Write(transaction =>
            {
                // The grants go first, then the category row, inside the same transaction.
                Execute(transaction, "DELETE FROM restricted_category_grants WHERE category_id = @id", ("@id", id));
                Execute(transaction, "DELETE FROM restricted_categories WHERE category_id = @id", ("@id", id));
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        return true;
    }

    public int AddDocument(RestrictedActor actor, RestrictedDocumentDraft draft, byte[] file, string fileName, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var category = vault?.CategoryOf(draft.CategoryId);
        if (category == null) return 0;
        // A new document has no grants of its own yet, so only its category's count.
        if (!RestrictedDocumentRules.CanManage(actor, new RestrictedAccess { CategoryGrants = category.Grants })) return 0;
        var title = (draft.Title ?? string.Empty).Trim();
        if (title.Length == 0)
        {
            error = RestrictedDocumentRules.NeedTitle;
            return 0;
        }
        // TryAcceptFile sets the MIME type on success, and its own error on refusal.
        if (!RestrictedDocumentRules.TryAcceptFile(fileName, file, out var mime, out error)) return 0;
        // Titles are cut to 255 characters, the width of the title column.
        title = title.Length <= 255 ? title : title[..255];
        int scope = RestrictedDocumentRules.NormalizeScope(draft.ViewerScope);
        int[] viewers = RestrictedDocumentRules.CleanViewerRoles(draft.ViewerRoleIds);
        // For a chosen audience the upload entry records the audience instead of the file name.
        string detail = scope == RestrictedDocumentRules.ViewerSelectedRoles
            ? RestrictedDocumentRules.AccessLogDetail(scope, vault!.RoleNames(viewers))
            : RestrictedDocumentRules.SafeFileName(fileName);
        int id = 0;
        if (!Write(transaction =>
            {
                // The new id comes from LastInsertedId. The grants, version 1 and the upload log
                // entry then use it in the same transaction, so a failure leaves no document
                // behind.
                id = (int)Execute(transaction,
                    @"INSERT INTO restricted_documents (category_id, title, notes, review_on, watermark, override_access, override_printing, viewer_scope, viewer_roles)
                      VALUES (@category, @title, @notes, @review, @watermark, @override, @printing, @scope, @roles)",
                    ("@category", category.Id), ("@title", title), ("@notes", draft.Notes ?? ""), ("@review", draft.ReviewOn?.Date),
                    ("@watermark", draft.Watermark), ("@override", draft.OverrideAccess), ("@printing", draft.OverridePrinting),
                    ("@scope", scope), ("@roles", string.Join(",", viewers)));
                SaveGrants(transaction, "restricted_document_grants", "document_id", id, CleanGrants(draft.Grants));
                AddVersion(transaction, id, 1, file, fileName, mime, actor);
                AddLog(transaction, actor, id, title, 1, RestrictedDocumentRules.ActionUpload, detail);
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return 0;
        }
        error = "";
        return id;
    }

    public bool SaveDocument(RestrictedActor actor, RestrictedDocumentDraft draft, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var document = vault?.Find(draft.Id);
        // The actor must both view and manage the document.
        if (document == null || !vault!.CanChange(actor, document)) return false;
        var title = (draft.Title ?? string.Empty).Trim();
        if (title.Length == 0)
        {
            error = RestrictedDocumentRules.NeedTitle;
            return false;
        }
        var target = vault.CategoryOf(draft.CategoryId);
        // The target category must exist, and the rules must allow the move from the current
        // category to it.
        if (target == null || !RestrictedDocumentRules.MayMoveTo(actor, document.CategoryId, target.Id, target.Grants)) return false;
        title = title.Length <= 255 ? title : title[..255];
        // The audience is compared before the new values are written.
        bool audienceChanged = !RestrictedDocumentRules.SameAudience(document.ViewerScope, document.ViewerRoleIds, draft.ViewerScope, draft.ViewerRoleIds);
        int scope = RestrictedDocumentRules.NormalizeScope(draft.ViewerScope);
        int[] viewers = RestrictedDocumentRules.CleanViewerRoles(draft.ViewerRoleIds);
        // When the audience is unchanged, the log entry has an empty detail.
        string detail = audienceChanged ? RestrictedDocumentRules.AccessLogDetail(scope, vault.RoleNames(viewers)) : "";
        if (!Write(transaction =>
            {
                Execute(transaction,
                    @"UPDATE restricted_documents SET category_id = @category, title = @title, notes = @notes, review_on = @review,
                      watermark = @watermark, override_access = @override, override_printing = @printing, viewer_scope = @scope, viewer_roles = @roles
                      WHERE document_id = @id",
                    ("@category", draft.CategoryId), ("@title", title), ("@notes", draft.Notes ?? ""), ("@review", draft.ReviewOn?.Date),
                    ("@watermark", draft.Watermark), ("@override", draft.OverrideAccess), ("@printing", draft.OverridePrinting),
                    ("@scope", scope), ("@roles", string.Join(",", viewers)), ("@id", document.Id));
                SaveGrants(transaction, "restricted_document_grants", "document_id", document.Id, CleanGrants(draft.Grants));
                // Editing details does not add a version; the entry records the current latest
                // number.
                AddLog(transaction, actor, document.Id, title, document.Latest, RestrictedDocumentRules.ActionChange, detail);
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        return true;
    }

    public bool ReplaceDocument(RestrictedActor actor, int id, byte[] file, string fileName, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var document = vault?.Find(id);
        if (document == null || !vault!.CanChange(actor, document)) return false;
        if (!RestrictedDocumentRules.TryAcceptFile(fileName, file, out var mime, out error)) return false;
        // The next number follows the highest one stored: latest 3 gives 4, and no versions gives
        // 1.
        int number = document.Latest + 1;
        if (!Write(transaction =>
            {
                AddVersion(transaction, document.Id, number, file, fileName, mime, actor);
                // The log stores a sanitized file name, the same form that AddVersion saves.
                AddLog(transaction, actor, document.Id, document.Title, number, RestrictedDocumentRules.ActionUpload, RestrictedDocumentRules.SafeFileName(fileName));
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        return true;
    }

    public bool DeleteDocument(RestrictedActor actor, int id, out string error)
    {
        error = RestrictedDocumentRules.Denied;
        var vault = Load();
        var document = vault?.Find(id);
        if (document == null || !vault!.CanChange(actor, document)) return false;
        if (!Write(transaction =>
            {
                // The log entry is written first, so it still carries the document's title.
                AddLog(transaction, actor, document.Id, document.Title, document.Latest, RestrictedDocumentRules.ActionDelete, "");
                // The versions and grants are removed before the document row, all in one
                // transaction.
                Execute(transaction, "DELETE FROM restricted_document_versions WHERE document_id = @id", ("@id", document.Id));
                Execute(transaction, "DELETE FROM restricted_document_grants WHERE document_id = @id", ("@id", document.Id));
                Execute(transaction, "DELETE FROM restricted_documents WHERE document_id = @id", ("@id", document.Id));
            }))
        {
            error = RestrictedDocumentRules.Failed;
            return false;
        }
        error = "";
        return true;
    }

    public IReadOnlyList<RestrictedAuditRow> Audit(RestrictedActor actor)
    {
        var rows = new List<RestrictedAuditRow>();
        // Only signed-in actors with the log right get rows, and a failed setup or connection
        // gives an empty list.
        if (actor.UserId <= 0 || !actor.CanViewLog || !EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
        try
        {
            using var command = new MySqlCommand(
                @"SELECT occurred_at, user_name, action, document_title, version_no, detail FROM restricted_document_audit
                  ORDER BY occurred_at DESC, document_id DESC, audit_id DESC", MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                rows.Add(new RestrictedAuditRow
                {
                    OccurredAt = reader.GetDateTime(0),
                    UserName = Text(reader, 1),
                    Action = Text(reader, 2),
                    DocumentTitle = Text(reader, 3),
                    Version = reader.GetInt32(4),
                    Detail = Text(reader, 5)
                });
            }
        }
        catch (Exception ex)
        {
            // On a read error, the rows already read are still returned.
            SimpleFileLogger.LogError("Could not read the restricted documents log.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
        return rows;
    }

    /// <summary>The vault as it stands, or null when the database cannot be read.</summary>
    private Vault? Load()
    {
        // Setup runs first, so the tables this query reads from exist.
        if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
        try
        {
            var vault = new Vault();
            ReadRoles(vault);
            using (var command = new MySqlCommand("SELECT category_id, name, allow_printing FROM restricted_categories", MelronorConnection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    vault.Categories.Add(new StoredCategory { Id = reader.GetInt32(0), Name = Text(reader, 1), AllowPrinting = reader.GetBoolean(2) });
            using (var command = new MySqlCommand(
                @"SELECT document_id, category_id, title, notes, review_on, watermark, override_access, override_printing, viewer_scope, viewer_roles
                  FROM restricted_documents", MelronorConnection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    vault.Documents.Add(new StoredDocument
                    {
                        Id = reader.GetInt32(0),
                        CategoryId = reader.GetInt32(1),
                        Title = Text(reader, 2),
                        Notes = Text(reader, 3),
                        ReviewOn = reader.IsDBNull(4) ? null : reader.GetDateTime(4).Date,
                        Watermark = reader.GetBoolean(5),
                        OverrideAccess = reader.GetBoolean(6),
                        OverridePrinting = reader.IsDBNull(7) ? null : reader.GetBoolean(7),
                        ViewerScope = reader.GetInt32(8),
                        ViewerRoleIds = RestrictedDocumentRules.CleanViewerRoles(Text(reader, 9)
                            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(part => int.TryParse(part, out var roleId) ? roleId : 0))
                    });
            // Grants and versions are read after categories and documents, because they are
            // attached by looking up those rows.
            ReadGrants(vault, "restricted_category_grants", "category_id", id => vault.CategoryOf(id)?.Grants);
            ReadGrants(vault, "restricted_document_grants", "document_id", id => vault.Find(id)?.Grants);
            using (var command = new MySqlCommand(
                "SELECT document_id, version_no, file_name, mime_type, file_size, uploaded_by, uploaded_at FROM restricted_document_versions",
                MelronorConnection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    vault.Find(reader.GetInt32(0))?.Versions.Add(new RestrictedVersionRow
                    {
                        Number = reader.GetInt32(1),
                        FileName = Text(reader, 2),
                        MimeType = Text(reader, 3),
                        Size = reader.GetInt64(4),
                        UploadedBy = Text(reader, 5),
                        UploadedAt = reader.GetDateTime(6)
                    });
            return vault;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the restricted documents.", ex);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    private void ReadRoles(Vault vault)
    {
        // Roles are read in name order, which is the order DefaultGrants and the role lists
        // follow.
        using var command = new MySqlCommand("SELECT role_id, name FROM roles ORDER BY name", MelronorConnection);
        using var reader = command.ExecuteReader();
        while (reader.Read()) vault.Roles.Add(new RestrictedRoleChoice { Id = reader.GetInt32(0), Name = Text(reader, 1) });
    }

    /// <summary>Grants whose role is gone are dropped; manage always carries view.</summary>
    private void ReadGrants(Vault vault, string table, string key, Func<int, List<RestrictedGrant>?> owner)
    {
        // The table and key names come from fixed strings in this class.
        using var command = new MySqlCommand("SELECT " + key + ", role_id, can_view, can_manage FROM " + table, MelronorConnection);
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var role = vault.Roles.FirstOrDefault(item => item.Id == reader.GetInt32(1));
            bool manage = reader.GetBoolean(3);
            // A grant for a role that no longer exists is skipped.
            if (role == null) continue;
            // A grant whose owner is not in the snapshot is dropped. A manage flag also sets view,
            // so a row stored with view off and manage on reads as both.
            owner(reader.GetInt32(0))?.Add(new RestrictedGrant { RoleId = role.Id, RoleName = role.Name, CanView = reader.GetBoolean(2) || manage, CanManage = manage });
        }
    }

    private byte[]? ReadFile(int documentId, int version)
    {
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
        try
        {
            using var command = new MySqlCommand(
                "SELECT file_data FROM restricted_document_versions WHERE document_id = @id AND version_no = @version", MelronorConnection);
            command.Parameters.AddWithValue("@id", documentId);
            command.Parameters.AddWithValue("@version", version);
            // Answers null when no row matches or the value is not a byte array.
            return command.ExecuteScalar() as byte[];
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read a restricted document file.", ex);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Runs the writes in one transaction; any failure undoes them all and answers false.</summary>
    private bool Write(Action<MySqlTransaction> work)
    {
        // Setup runs before the connection opens, because EnsureSchema opens and closes the
        // connection itself.
        if (!EnsureSchema() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
        MySqlTransaction? transaction = null;
        try
        {
            transaction = MelronorConnection.BeginTransaction();
            work(transaction);
            transaction.Commit();
            return true;
        }
        catch (Exception ex)
        {
            // A failed rollback is ignored, so the original error is the one that gets logged.
            try { transaction?.Rollback(); } catch (Exception) { }
            SimpleFileLogger.LogError("Could not save a restricted documents change.", ex);
            return false;
        }
        finally
        {
            transaction?.Dispose();
            // The transaction is disposed before the connection closes, on success and on failure
            // alike.
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Runs one statement; answers the new row's id for an insert.</summary>
    private static long Execute(MySqlTransaction? transaction, string sql, params (string Name, object? Value)[] values)
    {
        using var command = new MySqlCommand(sql, MelronorConnection, transaction);
        // Null values are sent as database NULL; for example, a draft without a review date stores
        // NULL in review_on.
        foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        command.ExecuteNonQuery();
        // The value is meaningful only after an insert into a table with an auto-increment key.
        return command.LastInsertedId;
    }

    private static int InsertCategory(MySqlTransaction? transaction, string name, bool allowPrinting) =>
        (int)Execute(transaction, "INSERT INTO restricted_categories (name, allow_printing) VALUES (@name, @printing)",
            ("@name", name), ("@printing", allowPrinting));

    private static void SaveGrants(MySqlTransaction? transaction, string table, string key, int id, IEnumerable<RestrictedGrant> grants)
    {
        // Grants are replaced by deleting the owner's rows and inserting the new list, and a
        // manage grant is stored with view set too.
        Execute(transaction, "DELETE FROM " + table + " WHERE " + key + " = @id", ("@id", id));
        foreach (var grant in grants)
            Execute(transaction, "INSERT INTO " + table + " (" + key + ", role_id, can_view, can_manage) VALUES (@id, @role, @view, @manage)",
                ("@id", id), ("@role", grant.RoleId), ("@view", grant.CanView || grant.CanManage), ("@manage", grant.CanManage));
    }

    /// <summary>
    /// Saves the sanitized file name, the byte count as the size, the actor's name as the uploader,
    /// and local time.
    /// </summary>
    private static void AddVersion(MySqlTransaction transaction, int documentId, int number, byte[] file, string fileName, string mime, RestrictedActor actor) =>
        Execute(transaction,
            @"INSERT INTO restricted_document_versions (document_id, version_no, file_name, mime_type, file_size, file_data, uploaded_by, uploaded_at)
              VALUES (@id, @version, @name, @mime, @size, @data, @by, @at)",
            ("@id", documentId), ("@version", number), ("@name", RestrictedDocumentRules.SafeFileName(fileName)), ("@mime", mime),
            ("@size", (long)file.Length), ("@data", file), ("@by", actor.Name), ("@at", DateTime.Now));

    /// <summary>
    /// The detail is cut to 500 characters, the width of its column; the time is local.
    /// </summary>
    private static void AddLog(MySqlTransaction transaction, RestrictedActor actor, int documentId, string title, int version, string action, string detail) =>
        Execute(transaction,
            @"INSERT INTO restricted_document_audit (occurred_at, user_id, user_name, action, document_id, document_title, version_no, detail)
              VALUES (@at, @user, @name, @action, @document, @title, @version, @detail)",
            ("@at", DateTime.Now), ("@user", actor.UserId), ("@name", actor.Name), ("@action", action), ("@document", documentId),
            ("@title", title), ("@version", version), ("@detail", detail.Length <= 500 ? detail : detail[..500]));

    /// <summary>Grants for no role, or with neither view nor manage, are dropped.</summary>
    private static List<RestrictedGrant> CleanGrants(IReadOnlyList<RestrictedGrant>? grants) =>
        (grants ?? Array.Empty<RestrictedGrant>()).Where(grant => grant.RoleId > 0 && (grant.CanView || grant.CanManage)).ToList();

    /// <summary>Category names are trimmed and cut to 100 characters.</summary>
    private static string CleanName(string? name)
    {
        // A blank or null name becomes empty, which the callers reject with NeedTitle.
        var text = (name ?? string.Empty).Trim();
        return text.Length <= 100 ? text : text[..100];
    }

    /// <summary>
    /// NULL reads as empty, and any other value is turned into text.
    /// </summary>
    private static string Text(MySqlDataReader reader, int column) => reader.IsDBNull(column) ? "" : Convert.ToString(reader.GetValue(column)) ?? "";
}
