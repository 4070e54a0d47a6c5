/*
 * Keeps categories, documents, their file versions and an audit trail in in-memory lists behind
 * the restricted document store interface. Each public query and change takes the acting user and
 * leaves access decisions to RestrictedDocumentRules. For those checks, AccessOf merges a
 * document's own settings with its category's printing flag and grants. Reads hand back new row
 * objects or copied grants, and document changes append audit entries through AddLog. Ids come
 * from two counters that only go up, so an id freed by a delete is not handed out again by the
 * same instance. Sample builds a seeded library with one document that has two versions.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PrineZo;

public sealed class RestrictedDocumentLibrary : IRestrictedDocumentStore
{
    /// <summary>
    /// Category record. For every document whose CategoryId equals Id, AccessOf passes Grants on as
    /// that document's CategoryGrants.
    /// </summary>
    private sealed class StoredCategory
    {
        public int Id { get; init; }
        public string Name { get; set; } = "";
        public bool AllowPrinting { get; set; }
        public List<RestrictedGrant> Grants { get; set; } = new();
    }

    /// <summary>
    /// Document record. AccessOf passes its override flags, Grants, ViewerScope and ViewerRoleIds
    /// to the rules alongside the category's settings.
    /// </summary>
    private sealed class StoredDocument
    {
        public int Id { get; init; }
        public int CategoryId { get; set; }
        public string Title { get; set; } = "";
        public string Notes { get; set; } = "";
        public DateTime? ReviewOn { get; set; }
        public bool Watermark { get; set; }
        public bool OverrideAccess { get; set; }
        public bool? OverridePrinting { get; set; }
        public int ViewerScope { get; set; }
        public List<int> ViewerRoleIds { get; set; } = new();
        public List<RestrictedGrant> Grants { get; set; } = new();
        /// <summary>
        /// Get-only, so the list instance stays fixed. The code here only adds versions and never
        /// replaces or removes them.
        /// </summary>
        public List<StoredVersion> Versions { get; } = new();
    }

    /// <summary>
    /// Immutable once built. Data holds the bytes copied in MakeVersion or set in Sample.
    /// </summary>
    private sealed class StoredVersion
    {
        public int Number { get; init; }
        public string FileName { get; init; } = "";
        public string MimeType { get; init; } = "";
        public byte[] Data { get; init; } = Array.Empty<byte>();
        public string UploadedBy { get; init; } = "";
        public DateTime UploadedAt { get; init; }
    }

    /// <summary>
    /// UserId is stored but Audit does not expose it, and DocumentTitle keeps the title as it was
    /// when the entry was written.
    /// </summary>
    private sealed class StoredAudit
    {
        public DateTime OccurredAt { get; init; }
        public string UserName { get; init; } = "";
        public int UserId { get; init; }
        public string Action { get; init; } = "";
        public int DocumentId { get; init; }
        public string DocumentTitle { get; init; } = "";
        public int Version { get; init; }
        public string Detail { get; init; } = "";
    }

    private readonly List<StoredCategory> _categories = new();
    private readonly List<StoredDocument> _documents = new();
    private readonly List<StoredAudit> _audit = new();
    private readonly List<RestrictedRoleChoice> _roles = new();
    /// <summary>
    /// Both counters start at 1, so 0 stays free as the failure result of AddCategory and
    /// AddDocument.
    /// </summary>
    private int _nextCategory = 1;
    private int _nextDocument = 1;

    /// <summary>
    /// Roles sorts the unordered role list by name. Each default category gets its own copies of
    /// the three grants through CopyGrant, so no two categories share grant objects.
    /// </summary>
    public static RestrictedDocumentLibrary Sample()
    {
        var library = new RestrictedDocumentLibrary();
        library.Roles(new[]
        {
            new RestrictedRoleChoice { Id = 2, Name = "Deacons" },
            new RestrictedRoleChoice { Id = 3, Name = "Staff" },
            new RestrictedRoleChoice { Id = 1, Name = "Trustees" }
        });
        var grants = new List<RestrictedGrant>
        {
            new() { RoleId = 1, RoleName = "Trustees", CanView = true },
            new() { RoleId = 2, RoleName = "Deacons", CanView = true },
            new() { RoleId = 3, RoleName = "Staff", CanView = true, CanManage = true }
        };
        foreach (var name in RestrictedDocumentRules.DefaultCategories)
        {
            library._categories.Add(new StoredCategory
            {
                Id = library._nextCategory++,
                Name = name,
                AllowPrinting = false,
                Grants = grants.Select(CopyGrant).ToList()
            });
        }
        // Single throws unless DefaultCategories contains exactly one entry named "Hiring".
        var category = library._categories.Single(category => category.Name == "Hiring");
        var document = new StoredDocument
        {
            Id = library._nextDocument++,
            CategoryId = category.Id,
            Title = "Hiring policy",
            Notes = "Review hiring policy yearly.",
            ReviewOn = DateTime.Today.AddDays(-1),
            Watermark = true,
            OverrideAccess = false,
            OverridePrinting = null,
            ViewerScope = 0
        };
        document.Versions.Add(new StoredVersion
        {
            Number = 1,
            FileName = "hiring-policy-2025.pdf",
            MimeType = "application/pdf",
            Data = RestrictedDocumentFiles.SamplePage("Hiring policy", "Review this policy once a year. This is a sample page for the viewer."),
            UploadedBy = "Staff",
            UploadedAt = DateTime.Today.AddYears(-1)
        });
        document.Versions.Add(new StoredVersion
        {
            Number = 2,
            FileName = "hiring-policy.pdf",
            MimeType = "application/pdf",
            Data = RestrictedDocumentFiles.SamplePage("Hiring policy", "Version 2. Review this policy once a year. This is a sample page for the viewer."),
            UploadedBy = "Staff",
            UploadedAt = DateTime.Today
        });
        library._documents.Add(document);
        // Only the version 2 upload gets an audit entry. Version 1 is seeded without one.
        library._audit.Add(new StoredAudit
        {
            OccurredAt = DateTime.Today,
            UserName = "Staff",
            UserId = 4,
            Action = "upload",
            DocumentId = document.Id,
            DocumentTitle = document.Title,
            Version = 2,
            Detail = "hiring-policy.pdf"
        });
        return library;
    }

    /// <summary>
    /// Replaces all roles and keeps them sorted by name under current culture, ignoring case. That
    /// order is the order of Roles() output and of DefaultGrants entries.
    /// </summary>
    public void Roles(IEnumerable<RestrictedRoleChoice> roles)
    {
        _roles.Clear();
        _roles.AddRange(roles.OrderBy(role => role.Name, StringComparer.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Never fails: it always returns true with an empty error.
    /// </summary>
    public bool EnsureReady(out string error)
    {
        error = "";
        return true;
    }

    public string DisplayName(RestrictedActor actor) => actor.Name;

    /// <summary>
    /// Returns a new array, so callers cannot change the stored role list.
    /// </summary>
    public IReadOnlyList<RestrictedRoleChoice> Roles() =>
        _roles.ToArray();

    /// <summary>
    /// A category is listed only if the rules accept the actor given its grants and whether the
    /// actor can see at least one document in it. The document check runs once per category.
    /// </summary>
    public IReadOnlyList<RestrictedCategoryRow> Categories(RestrictedActor actor)
    {
        var rows = new List<RestrictedCategoryRow>();
        foreach (var category in _categories.OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase))
        {
            var hasDocuments = _documents.Any(document => document.CategoryId == category.Id && CanSee(actor, document));
            if (!RestrictedDocumentRules.CanSeeCategory(actor, category.Grants, hasDocuments))
                continue;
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

    /// <summary>
    /// Filters run in order: category, visibility, audience, then title search. Results are sorted
    /// by title, ignoring case under the current culture.
    /// </summary>
    public IReadOnlyList<RestrictedDocumentRow> Documents(RestrictedActor actor, int categoryId, string search, RestrictedAudienceFilter audience = RestrictedAudienceFilter.Any)
    {
        var text = (search ?? string.Empty).Trim();
        var rows = new List<RestrictedDocumentRow>();
        foreach (var document in _documents.OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase))
        {
            // The category filter applies only when categoryId is positive and there is no search
            // text. For example, categoryId 3 with search "policy" returns matching titles from
            // every category the actor can see.
            if (categoryId > 0 && text.Length == 0 && document.CategoryId != categoryId)
                continue;
            if (!CanSee(actor, document))
                continue;
            if (!RestrictedDocumentRules.MatchesAudience(document.ViewerScope, audience))
                continue;
            // The match is an ordinal, case-insensitive substring test on the trimmed text.
            // "HIRING" matches "Hiring policy".
            if (text.Length > 0 && document.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                continue;
            rows.Add(ToRow(actor, document));
        }
        return rows;
    }

    /// <summary>
    /// Returns null both for an unknown id and for a document the actor cannot see, so the caller
    /// cannot tell the two apart.
    /// </summary>
    public RestrictedDocumentRow? Document(RestrictedActor actor, int id)
    {
        var document = Find(id);
        if (document == null || !CanSee(actor, document))
            return null;
        return ToRow(actor, document);
    }

    public IReadOnlyList<RestrictedVersionRow> Versions(RestrictedActor actor, int documentId)
    {
        var document = Find(documentId);
        if (document == null || !CanSee(actor, document))
            return Array.Empty<RestrictedVersionRow>();
        // Newest first. Size is the byte length of the stored data.
        return document.Versions.OrderByDescending(version => version.Number).Select(version => new RestrictedVersionRow
        {
            Number = version.Number,
            FileName = version.FileName,
            MimeType = version.MimeType,
            Size = version.Data.Length,
            UploadedBy = version.UploadedBy,
            UploadedAt = version.UploadedAt
        }).ToArray();
    }

    /// <summary>
    /// Returns empty when the category is missing or the actor may not edit it. Otherwise returns
    /// copies, so edits to the result do not reach the store.
    /// </summary>
    public IReadOnlyList<RestrictedGrant> CategoryGrants(RestrictedActor actor, int categoryId)
    {
        var category = _categories.FirstOrDefault(item => item.Id == categoryId);
        return category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants)
            ? Array.Empty<RestrictedGrant>()
            : category.Grants.Select(CopyGrant).ToArray();
    }

    /// <summary>
    /// Needs both view and manage rights through CanChange. Any other case yields an empty list.
    /// </summary>
    public IReadOnlyList<RestrictedGrant> DocumentGrants(RestrictedActor actor, int documentId)
    {
        var document = Find(documentId);
        return document == null || !CanChange(actor, document)
            ? Array.Empty<RestrictedGrant>()
            : document.Grants.Select(CopyGrant).ToArray();
    }

    /// <summary>
    /// Error stays "denied" for a missing document, no view right, or a missing version.
    /// "printing-off" is used only when viewing is allowed but the requested action is not. Nothing
    /// is logged here; that is left to Log.
    /// </summary>
    public bool TryPrepare(RestrictedActor actor, int documentId, int version, string action, out RestrictedFileResult? file, out string error)
    {
        file = null;
        error = "denied";
        var document = Find(documentId);
        if (document == null)
            return false;
        var access = AccessOf(document);
        if (!RestrictedDocumentRules.CanView(actor, access))
            return false;
        if (!RestrictedDocumentRules.Allows(actor, access, action))
        {
            error = "printing-off";
            return false;
        }
        // A version of 0 or less means the latest. With versions 1 and 2, version 0 gives 2, while
        // version 5 finds nothing and returns false with "denied".
        var record = version <= 0
            ? document.Versions.OrderByDescending(item => item.Number).FirstOrDefault()
            : document.Versions.FirstOrDefault(item => item.Number == version);
        if (record == null)
            return false;
        error = "";
        file = new RestrictedFileResult
        {
            Data = record.Data.ToArray(),
            FileName = record.FileName,
            MimeType = record.MimeType,
            Watermark = document.Watermark,
            Version = record.Number,
            Title = document.Title
        };
        return true;
    }

    /// <summary>
    /// Records a caller-reported action. An unknown document id is still logged with an empty
    /// title, and a null detail becomes empty.
    /// </summary>
    public bool Log(RestrictedActor actor, int documentId, int version, string action, string detail)
    {
        var document = Find(documentId);
        var title = document?.Title ?? "";
        // For an existing document, an action the rules refuse is not logged. "delete" is the
        // exception, matched ignoring case, and is logged regardless.
        if (document != null && !RestrictedDocumentRules.Allows(actor, AccessOf(document), action) && !action.Equals("delete", StringComparison.OrdinalIgnoreCase))
            return false;
        // Entries need a positive user id, so an actor with id 0 is never logged.
        if (actor.UserId <= 0)
            return false;
        _audit.Add(new StoredAudit
        {
            OccurredAt = DateTime.Now,
            UserName = actor.Name,
            UserId = actor.UserId,
            Action = action,
            DocumentId = documentId,
            DocumentTitle = title,
            Version = version,
            Detail = detail ?? ""
        });
        return true;
    }

    /// <summary>
    /// Admins, log viewers and anyone who manages at least one category may add categories. Returns
    /// the new id, or 0 with an error code.
    /// </summary>
    public int AddCategory(RestrictedActor actor, string name, out string error)
    {
        error = "denied";
        if (actor.UserId <= 0 || (!actor.IsAdmin && !actor.CanViewLog && !AnyManage(actor)))
            return 0;
        var title = CleanName(name);
        if (title.Length == 0)
        {
            error = "need-title";
            return 0;
        }
        // The check uses the cleaned name, so "  hiring " counts as a duplicate of "Hiring".
        if (_categories.Any(category => category.Name.Equals(title, StringComparison.OrdinalIgnoreCase)))
        {
            error = "duplicate";
            return 0;
        }
        // Grants come from DefaultGrants over the current roles. If Roles was never called, the
        // new category has no grants.
        var category = new StoredCategory
        {
            Id = _nextCategory++,
            Name = title,
            AllowPrinting = false,
            Grants = DefaultGrants()
        };
        _categories.Add(category);
        error = "";
        return category.Id;
    }

    /// <summary>
    /// Permission is checked against the grants the category has before they are replaced by the
    /// cleaned grants passed in.
    /// </summary>
    public bool SaveCategory(RestrictedActor actor, int id, string name, bool allowPrinting, IReadOnlyList<RestrictedGrant> grants, out string error)
    {
        error = "denied";
        var category = _categories.FirstOrDefault(item => item.Id == id);
        if (category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants))
            return false;
        var title = CleanName(name);
        if (title.Length == 0)
        {
            error = "need-title";
            return false;
        }
        // The category's own id is excluded, so renaming only the case of its name, such as
        // "hiring" to "Hiring", is accepted.
        if (_categories.Any(item => item.Id != id && item.Name.Equals(title, StringComparison.OrdinalIgnoreCase)))
        {
            error = "duplicate";
            return false;
        }
        category.Name = title;
        category.AllowPrinting = allowPrinting;
        category.Grants = CleanGrants(grants);
        error = "";
        return true;
    }

    public bool DeleteCategory(RestrictedActor actor, int id, out string error)
    {
        error = "denied";
        var category = _categories.FirstOrDefault(item => item.Id == id);
        if (category == null || !RestrictedDocumentRules.CanEditCategory(actor, category.Grants))
            return false;
        // Any document in the category blocks deletion, including documents the actor cannot see.
        if (_documents.Any(document => document.CategoryId == id))
        {
            error = "not-empty";
            return false;
        }
        _categories.Remove(category);
        error = "";
        return true;
    }

    /// <summary>
    /// Only the category grants decide manage rights, since the new document has no grants of its
    /// own yet. TryAcceptFile sets both the MIME type and the error on rejection.
    /// </summary>
    public int AddDocument(RestrictedActor actor, RestrictedDocumentDraft draft, byte[] file, string fileName, out string error)
    {
        error = "denied";
        var category = _categories.FirstOrDefault(item => item.Id == draft.CategoryId);
        if (category == null)
            return 0;
        var access = new RestrictedAccess { CategoryGrants = category.Grants };
        if (!RestrictedDocumentRules.CanManage(actor, access))
            return 0;
        var title = (draft.Title ?? string.Empty).Trim();
        if (title.Length == 0)
        {
            error = "need-title";
            return 0;
        }
        if (!RestrictedDocumentRules.TryAcceptFile(fileName, file, out var mime, out error))
            return 0;
        // Titles are trimmed and cut to 255 characters. ReviewOn keeps only the date part.
        var document = new StoredDocument
        {
            Id = _nextDocument++,
            CategoryId = category.Id,
            Title = title.Length <= 255 ? title : title[..255],
            Notes = draft.Notes ?? "",
            ReviewOn = draft.ReviewOn?.Date,
            Watermark = draft.Watermark,
            OverrideAccess = draft.OverrideAccess,
            OverridePrinting = draft.OverridePrinting,
            Grants = CleanGrants(draft.Grants),
            ViewerScope = RestrictedDocumentRules.NormalizeScope(draft.ViewerScope),
            ViewerRoleIds = RestrictedDocumentRules.CleanViewerRoles(draft.ViewerRoleIds).ToList()
        };
        document.Versions.Add(MakeVersion(1, file, fileName, mime, actor));
        _documents.Add(document);
        // The log detail is normally the cleaned file name. For viewer scope 1 it instead
        // describes the audience by role names.
        var detail = RestrictedDocumentRules.SafeFileName(fileName);
        if (document.ViewerScope == 1)
            detail = RestrictedDocumentRules.AccessLogDetail(document.ViewerScope, RoleNames(document.ViewerRoleIds));
        AddLog(actor, document, 1, "upload", detail);
        error = "";
        return document.Id;
    }

    /// <summary>
    /// The rights check uses the document's current category. The move check then compares the old
    /// category id with the target's grants before anything is changed.
    /// </summary>
    public bool SaveDocument(RestrictedActor actor, RestrictedDocumentDraft draft, out string error)
    {
        error = "denied";
        var document = Find(draft.Id);
        if (document == null || !CanChange(actor, document))
            return false;
        var title = (draft.Title ?? string.Empty).Trim();
        if (title.Length == 0)
        {
            error = "need-title";
            return false;
        }
        var target = _categories.FirstOrDefault(category => category.Id == draft.CategoryId);
        if (target == null || !RestrictedDocumentRules.MayMoveTo(actor, document.CategoryId, target.Id, target.Grants))
            return false;
        document.CategoryId = draft.CategoryId;
        document.Title = title.Length <= 255 ? title : title[..255];
        document.Notes = draft.Notes ?? "";
        document.ReviewOn = draft.ReviewOn?.Date;
        document.Watermark = draft.Watermark;
        // Computed before the scope and role ids are overwritten below. If it were moved after
        // them, it would compare the new values with themselves and always report no change.
        var audienceChanged = !RestrictedDocumentRules.SameAudience(document.ViewerScope, document.ViewerRoleIds, draft.ViewerScope, draft.ViewerRoleIds);
        document.OverrideAccess = draft.OverrideAccess;
        document.OverridePrinting = draft.OverridePrinting;
        document.Grants = CleanGrants(draft.Grants);
        document.ViewerScope = RestrictedDocumentRules.NormalizeScope(draft.ViewerScope);
        document.ViewerRoleIds = RestrictedDocumentRules.CleanViewerRoles(draft.ViewerRoleIds).ToList();
        // The change entry carries the highest version number, or 0 if the document has no
        // versions.
        var version = document.Versions.Count == 0 ? 0 : document.Versions.Max(item => item.Number);
        var detail = audienceChanged ? RestrictedDocumentRules.AccessLogDetail(document.ViewerScope, RoleNames(document.ViewerRoleIds)) : "";
        AddLog(actor, document, version, "change", detail);
        error = "";
        return true;
    }

    public bool ReplaceDocument(RestrictedActor actor, int id, byte[] file, string fileName, out string error)
    {
        error = "denied";
        var document = Find(id);
        if (document == null || !CanChange(actor, document))
            return false;
        if (!RestrictedDocumentRules.TryAcceptFile(fileName, file, out var mime, out error))
            return false;
        // The next number is one past the highest. Versions 1 and 2 give 3, and an empty list
        // gives 1.
        var number = document.Versions.Count == 0 ? 1 : document.Versions.Max(item => item.Number) + 1;
        document.Versions.Add(MakeVersion(number, file, fileName, mime, actor));
        AddLog(actor, document, number, "upload", RestrictedDocumentRules.SafeFileName(fileName));
        error = "";
        return true;
    }

    /// <summary>
    /// The delete entry is written before removal so it keeps the title and latest version. The
    /// versions go with the document.
    /// </summary>
    public bool DeleteDocument(RestrictedActor actor, int id, out string error)
    {
        error = "denied";
        var document = Find(id);
        if (document == null || !CanChange(actor, document))
            return false;
        var version = document.Versions.Count == 0 ? 0 : document.Versions.Max(item => item.Number);
        AddLog(actor, document, version, "delete", "");
        _documents.Remove(document);
        error = "";
        return true;
    }

    public IReadOnlyList<RestrictedAuditRow> Audit(RestrictedActor actor)
    {
        // Only actors with a positive user id and the log right see entries. Everyone else gets an
        // empty list.
        if (actor.UserId <= 0 || !actor.CanViewLog)
            return Array.Empty<RestrictedAuditRow>();
        // Newest first. Entries with the same time are ordered by the higher document id.
        return _audit.OrderByDescending(row => row.OccurredAt).ThenByDescending(row => row.DocumentId).Select(row => new RestrictedAuditRow
        {
            OccurredAt = row.OccurredAt,
            UserName = row.UserName,
            Action = row.Action,
            DocumentTitle = row.DocumentTitle,
            Version = row.Version,
            Detail = row.Detail
        }).ToArray();
    }

    /// <summary>
    /// True when the actor could manage documents in at least one category, judged only on that
    /// category's grants.
    /// </summary>
    private bool AnyManage(RestrictedActor actor) =>
        _categories.Any(category => RestrictedDocumentRules.CanManage(actor, new RestrictedAccess { CategoryGrants = category.Grants }));

    private bool CanSee(RestrictedActor actor, StoredDocument document) =>
        RestrictedDocumentRules.CanView(actor, AccessOf(document));

    private bool CanManage(RestrictedActor actor, StoredDocument document) =>
        RestrictedDocumentRules.CanManage(actor, AccessOf(document));

    /// <summary>
    /// Changes need both view and manage rights on the merged access.
    /// </summary>
    private bool CanChange(RestrictedActor actor, StoredDocument document)
    {
        var access = AccessOf(document);
        return RestrictedDocumentRules.CanView(actor, access) && RestrictedDocumentRules.CanManage(actor, access);
    }

    /// <summary>
    /// A document whose category is missing gets printing off and no category grants. Document
    /// grants and role ids are the stored lists themselves, not copies.
    /// </summary>
    private RestrictedAccess AccessOf(StoredDocument document)
    {
        var category = _categories.FirstOrDefault(item => item.Id == document.CategoryId);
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

    /// <summary>
    /// Uses the version with the highest number. With no versions, CurrentVersion is 0 and the file
    /// name and MIME type are empty.
    /// </summary>
    private RestrictedDocumentRow ToRow(RestrictedActor actor, StoredDocument document)
    {
        var access = AccessOf(document);
        var latest = document.Versions.OrderByDescending(item => item.Number).FirstOrDefault();
        var category = _categories.FirstOrDefault(item => item.Id == document.CategoryId);
        return new RestrictedDocumentRow
        {
            Id = document.Id,
            CategoryId = document.CategoryId,
            CategoryName = category?.Name ?? "",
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

    /// <summary>
    /// Unknown role ids and roles with empty names are skipped, so the result can be shorter than
    /// the id list.
    /// </summary>
    private IReadOnlyList<string> RoleNames(IReadOnlyList<int> roleIds)
    {
        var names = new List<string>();
        foreach (var id in RestrictedDocumentRules.CleanViewerRoles(roleIds))
        {
            var role = _roles.FirstOrDefault(item => item.Id == id);
            if (role != null && role.Name.Length > 0)
                names.Add(role.Name);
        }
        return names;
    }

    private StoredDocument? Find(int id) => _documents.FirstOrDefault(document => document.Id == id);

    /// <summary>
    /// Roles named in DefaultViewRoles get view rights. "Staff" gets view and manage. Both names
    /// match ignoring case, and any other role gets no entry.
    /// </summary>
    private List<RestrictedGrant> DefaultGrants()
    {
        var grants = new List<RestrictedGrant>();
        foreach (var role in _roles)
        {
            var viewer = RestrictedDocumentRules.DefaultViewRoles.Any(name => name.Equals(role.Name, StringComparison.OrdinalIgnoreCase));
            var manager = "Staff".Equals(role.Name, StringComparison.OrdinalIgnoreCase);
            if (!viewer && !manager)
                continue;
            grants.Add(new RestrictedGrant
            {
                RoleId = role.Id,
                RoleName = role.Name,
                CanView = viewer || manager,
                CanManage = manager
            });
        }
        return grants;
    }

    /// <summary>
    /// A null list yields empty. Grants with a role id of 0 or less, or with neither right, are
    /// dropped.
    /// </summary>
    private static List<RestrictedGrant> CleanGrants(IReadOnlyList<RestrictedGrant>? grants)
    {
        var rows = new List<RestrictedGrant>();
        if (grants == null)
            return rows;
        foreach (var grant in grants)
        {
            if (grant.RoleId <= 0 || (!grant.CanView && !grant.CanManage))
                continue;
            rows.Add(CopyGrant(grant));
        }
        return rows;
    }

    /// <summary>
    /// Manage implies view: a grant with CanView false and CanManage true is copied with both true.
    /// </summary>
    private static RestrictedGrant CopyGrant(RestrictedGrant grant) => new()
    {
        RoleId = grant.RoleId,
        RoleName = grant.RoleName,
        CanView = grant.CanView || grant.CanManage,
        CanManage = grant.CanManage
    };

    /// <summary>
    /// Cleans the file name, copies the bytes and stamps the current local time.
    /// </summary>
    private static StoredVersion MakeVersion(int number, byte[] file, string fileName, string mime, RestrictedActor actor) => new()
    {
        Number = number,
        FileName = RestrictedDocumentRules.SafeFileName(fileName),
        MimeType = mime,
        Data = file.ToArray(),
        UploadedBy = actor.Name,
        UploadedAt = DateTime.Now
    };

    /// <summary>
    /// Unlike Log, this does no rights check. Its callers have already passed CanChange or
    /// CanManage.
    /// </summary>
    private void AddLog(RestrictedActor actor, StoredDocument document, int version, string action, string detail)
    {
        _audit.Add(new StoredAudit
        {
            OccurredAt = DateTime.Now,
            UserName = actor.Name,
            UserId = actor.UserId,
            Action = action,
            DocumentId = document.Id,
            DocumentTitle = document.Title,
            Version = version,
            Detail = detail
        });
    }

    /// <summary>
    /// A null name becomes empty. The name is trimmed and then cut to 100 characters.
    /// </summary>
    private static string CleanName(string? name)
    {
        var text = (name ?? string.Empty).Trim();
        return text.Length <= 100 ? text : text[..100];
    }
}
