/*
 * Decides who may view, download, print, change, move or edit restricted documents and categories,
 * and checks uploaded files, using plain values and no storage. A RestrictedActor is built from
 * the login session by Current and passed with a RestrictedAccess to the checks in
 * RestrictedDocumentRules. Allows maps an action string onto CanView, DownloadAllowed or
 * CanManage. Which role grants count depends on OverrideAccess, and printing comes from the
 * document's own setting or else the category's. Uploads pass through SafeFileName, TryFileType
 * and TryAcceptFile. The row, draft and result classes are init-only carriers for lists, edits,
 * version history, the access log and file output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrineZo
{
    // Who is asking. RolesID and IsAdmin come from the login session.
    public sealed class RestrictedActor
    {
        public RestrictedActor(int userId, string name, int roleId, string roleName, bool isAdmin, bool canViewLog)
        {
            UserId = userId;
            // Null names become empty strings, so Name and RoleName are never null after
            // construction.
            Name = (name ?? string.Empty).Trim();
            RoleId = roleId;
            RoleName = (roleName ?? string.Empty).Trim();
            IsAdmin = isAdmin;
            // CanViewLog is true for every admin whatever the argument says, so log checks can
            // test CanViewLog without also testing IsAdmin.
            CanViewLog = isAdmin || canViewLog;
        }

        public int UserId { get; }
        public string Name { get; }
        public int RoleId { get; }
        public string RoleName { get; }
        public bool IsAdmin { get; }
        public bool CanViewLog { get; }

        // Reads the active session into a plain value the rules can use.
        public static RestrictedActor Current()
        {
            var u = Security.UserContext.Current;
            // With no session the shared None actor is returned. Its UserId is 0, and every check
            // in RestrictedDocumentRules refuses an actor whose UserId is 0 or less.
            if (u == null) return None;

            // Log access goes to admins or to users for whom CanUpdate("UserManagement") returns
            // true. A missing RoleId becomes 0, which the role checks treat as having no role.
            bool canViewLog = u.IsAdmin || Security.UserContext.CanUpdate("UserManagement");
            return new RestrictedActor(u.UserId, u.Username, u.RoleId ?? 0, u.RoleName, u.IsAdmin, canViewLog);
        }

        /// <summary>
        /// Returns a copy with the new display name and the same ids and flags; a null or blank
        /// name returns this same instance unchanged.
        /// </summary>
        public RestrictedActor WithName(string name)
        {
            string clean = (name ?? string.Empty).Trim();
            if (clean.Length == 0) return this;

            return new RestrictedActor(UserId, clean, RoleId, RoleName, IsAdmin, CanViewLog);
        }

        /// <summary>
        /// Shared sentinel for a missing session; the class is immutable, so one instance can be
        /// reused by every caller.
        /// </summary>
        public static readonly RestrictedActor None = new RestrictedActor(0, "", 0, "", false, false);
    }

    // One role and whether it can see or manage.
    public sealed class RestrictedGrant
    {
        public int RoleId { get; init; }
        public string RoleName { get; init; } = "";
        public bool CanView { get; init; }
        public bool CanManage { get; init; }
    }

    // A role chosen for a custom audience.
    public sealed class RestrictedRoleChoice
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
    }

    // The access a viewer or editor is checked against.
    public sealed class RestrictedAccess
    {
        public bool OverrideAccess { get; init; }          // true = use DocumentGrants
        /// <summary>
        /// Lists default to empty arrays, but init can still set null, so the rules guard each list
        /// with ?? before using it.
        /// </summary>
        public IReadOnlyList<RestrictedGrant> CategoryGrants { get; init; } = Array.Empty<RestrictedGrant>();
        public IReadOnlyList<RestrictedGrant> DocumentGrants { get; init; } = Array.Empty<RestrictedGrant>();
        public bool? OverridePrinting { get; init; }        // null = use CategoryPrinting
        public bool CategoryPrinting { get; init; }
        /// <summary>
        /// Only 1 limits viewers to ViewerRoleIds; NormalizeScope turns any other value into 0, all
        /// members.
        /// </summary>
        public int ViewerScope { get; init; }
        public IReadOnlyList<int> ViewerRoleIds { get; init; } = Array.Empty<int>();
    }

    // Rules for Restricted Documents. No database, no UI.
    public static class RestrictedDocumentRules
    {
        public const string Tag = "Restricted";
        /// <summary>
        /// Upload limit in bytes. A file of exactly this length is accepted; one byte more gets
        /// TooBig.
        /// </summary>
        public const int MaxBytes = 33554432;

        /// <summary>
        /// Short result codes callers compare against; TryAcceptFile returns NeedFile, TooBig and
        /// BadType.
        /// </summary>
        public const string Denied = "denied";
        public const string PrintingOff = "printing-off";
        public const string NeedTitle = "need-title";
        public const string NeedFile = "need-file";
        public const string TooBig = "too-big";
        public const string BadType = "bad-type";
        public const string Duplicate = "duplicate";
        public const string NotEmpty = "not-empty";
        public const string Failed = "failed";
        public const string StampFailed = "stamp-failed";

        /// <summary>
        /// Action names understood by Allows, matched case-insensitively after trimming; anything
        /// else is refused.
        /// </summary>
        public const string ActionView = "view";
        public const string ActionDownload = "download";
        public const string ActionPrint = "print";
        public const string ActionUpload = "upload";
        public const string ActionChange = "change";
        public const string ActionDelete = "delete";
        public const string DefaultManageRole = "Staff";
        /// <summary>
        /// The two ViewerScope values left after NormalizeScope.
        /// </summary>
        public const int ViewerAllMembers = 0;
        public const int ViewerSelectedRoles = 1;

        public static readonly string[] DefaultCategories = new[] { "Policies", "Procedures", "Hiring", "Legal" };
        public static readonly string[] DefaultViewRoles = new[] { "Trustees", "Deacons", "Staff" };
        /// <summary>
        /// The set ignores case, so ".PDF" and ".pdf" both pass. Each entry also needs a case in
        /// the switch in TryFileType, or that extension is still refused.
        /// </summary>
        private static readonly HashSet<string> AllowedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".pdf", ".doc", ".docx", ".txt", ".rtf", ".odt", ".xls", ".xlsx",
            ".ppt", ".pptx", ".csv", ".png", ".jpg", ".jpeg", ".tif", ".tiff"
        };

        public static string FileDialogPattern
        {
            get
            {
                // Built anew on each read. Every extension gets an asterisk prefix and the list is
                // sorted ordinally, so the result does not depend on set order and starts
                // "*.csv;*.doc;*.docx;*.jpeg;*.jpg".
                var values = new List<string>();
                foreach (var extension in AllowedExtensions) values.Add("*" + extension);
                values.Sort(StringComparer.Ordinal);
                return string.Join(";", values);
            }
        }

        // The reserved tag marks restricted items. Nobody may type it by hand.
        public static bool IsReservedTag(string tag)
        {
            // Trims and ignores case, so " restricted " matches while "Restricted-2" does not;
            // null is read as empty and never matches.
            return string.Equals((tag ?? string.Empty).Trim(), Tag, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasReservedTag(IEnumerable<string> tags)
        {
            if (tags == null) return false;
            // Stops at the first reserved tag; a null list counts as having no tags.
            foreach (var tag in tags) if (IsReservedTag(tag)) return true;
            return false;
        }

        // Drops items carrying the reserved tag from a normal media list.
        public static void RemoveReserved(List<MediaItem> items)
        {
            if (items == null || items.Count == 0) return;
            // Changes the caller's list in place; a null or empty list is left as it is.
            items.RemoveAll(item => HasReservedTag(item.Tags));
        }

        // Anything that looks like a URL, a path or a web upload folder counts as exposed.
        public static bool IsExposedLocation(string location)
        {
            string value = (location ?? string.Empty).Trim();
            if (value.Length == 0) return false;
            // A purely textual test: a scheme separator, any slash or backslash, or the words
            // wp-content or uploads anywhere in any case make the value exposed. So "report.pdf"
            // passes but "myuploads.pdf" counts as exposed.
            if (value.Contains("://", StringComparison.Ordinal) ||
                value.Contains('/') || value.Contains('\\') ||
                value.Contains("wp-content", StringComparison.OrdinalIgnoreCase) ||
                value.Contains("uploads", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        // Uploaded names may display. They never decide a path.
        public static string SafeFileName(string fileName)
        {
            // Path.GetFileName keeps only what follows the last directory separator the platform
            // knows, so "a/b/c.pdf" becomes "c.pdf".
            string name = Path.GetFileName((fileName ?? string.Empty).Trim());
            if (name.Length == 0 || name == "." || name == "..") return string.Empty;
            // Where backslash is not a directory separator it survives GetFileName and is caught
            // here, along with names holding wp-content or uploads. An empty result means callers
            // must treat the name as unusable.
            if (IsExposedLocation(name)) return string.Empty;
            // Longer names are cut to their first 255 characters, which can remove the extension
            // and make TryFileType refuse the file.
            return name.Length > 255 ? name.Substring(0, 255) : name;
        }

        // Unknown extensions fail and never fall back to a display label.
        public static bool TryFileType(string fileName, out string mime)
        {
            // mime is preset to a generic binary type, so it holds a value even when false is
            // returned.
            mime = "application/octet-stream";
            // The name is cleaned first, so an empty or exposed name yields an empty extension,
            // which the set lookup rejects.
            string name = SafeFileName(fileName);
            string extension = Path.GetExtension(name);
            if (!AllowedExtensions.Contains(extension)) return false;

            // Lowercasing lets ".JPG" reach the ".jpg" case. The default branch is reached only by
            // an extension that is in the set but has no case here.
            switch (extension.ToLowerInvariant())
            {
                case ".pdf": mime = "application/pdf"; break;
                case ".doc": mime = "application/msword"; break;
                case ".docx": mime = "application/vnd.openxmlformats-officedocument.wordprocessingml.document"; break;
                case ".txt": mime = "text/plain"; break;
                case ".rtf": mime = "application/rtf"; break;
                case ".odt": mime = "application/vnd.oasis.opendocument.text"; break;
                case ".xls": mime = "application/vnd.ms-excel"; break;
                case ".xlsx": mime = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; break;
                case ".ppt": mime = "application/vnd.ms-powerpoint"; break;
                case ".pptx": mime = "application/vnd.openxmlformats-officedocument.presentationml.presentation"; break;
                case ".csv": mime = "text/csv"; break;
                case ".png": mime = "image/png"; break;
                case ".jpg": case ".jpeg": mime = "image/jpeg"; break;
                case ".tif": case ".tiff": mime = "image/tiff"; break;
                default: return false;
            }
            return true;
        }

        // Empty files, unusable names, oversized files and unknown types are refused.
        public static bool TryAcceptFile(string fileName, byte[] data, out string mime, out string error)
        {
            mime = "";
            error = "";
            // Checks run in order and the first failure decides the code. An empty file with a bad
            // extension gets NeedFile, not BadType, and an oversized file of an unknown type gets
            // TooBig.
            if (data == null || data.Length == 0 || SafeFileName(fileName).Length == 0)
            { error = NeedFile; return false; }
            if (data.Length > MaxBytes)
            { error = TooBig; return false; }
            // On success mime holds the type TryFileType found; on a BadType failure it holds the
            // generic fallback that TryFileType set.
            if (!TryFileType(fileName, out mime))
            { error = BadType; return false; }
            return true;
        }

        /// <summary>
        /// Document grants are used when OverrideAccess is set, category grants otherwise; the two
        /// lists are never merged. A null list comes back empty, so callers can loop over the
        /// result without a check.
        /// </summary>
        public static IReadOnlyList<RestrictedGrant> EffectiveGrants(RestrictedAccess access)
        {
            if (access.OverrideAccess) return access.DocumentGrants ?? Array.Empty<RestrictedGrant>();
            return access.CategoryGrants ?? Array.Empty<RestrictedGrant>();
        }

        /// <summary>
        /// Only 1 stays 1; 0, 2 or -1 all become 0, meaning all members.
        /// </summary>
        public static int NormalizeScope(int scope) { return scope == 1 ? 1 : 0; }

        // Role ids are kept once, sorted, and positive only.
        public static int[] CleanViewerRoles(IEnumerable<int> roleIds)
        {
            if (roleIds == null) return Array.Empty<int>();
            // For example {3, 0, 3, -2, 1} becomes {1, 3}; a null input gives an empty array.
            return roleIds.Where(id => id > 0).Distinct().OrderBy(id => id).ToArray();
        }

        /// <summary>
        /// Different normalised scopes never match. Two all-member audiences match whatever role
        /// lists they carry. For selected roles the cleaned lists must be equal element by element,
        /// so {2, 1, 1} matches {1, 2}.
        /// </summary>
        public static bool SameAudience(int scope, IReadOnlyList<int> roleIds,
            int nextScope, IReadOnlyList<int> nextRoleIds)
        {
            int current = NormalizeScope(scope);
            int desired = NormalizeScope(nextScope);
            if (current != desired) return false;
            if (desired != ViewerSelectedRoles) return true;

            var currentRoles = CleanViewerRoles(roleIds);
            var desiredRoles = CleanViewerRoles(nextRoleIds);
            return currentRoles.AsSpan().SequenceEqual(desiredRoles);
        }

        public static bool MatchesAudience(int scope, RestrictedAudienceFilter filter)
        {
            // AllMembers matches only scope 0, SelectedRoles only scope 1, and any other filter
            // value matches every scope.
            int current = NormalizeScope(scope);
            if (filter == RestrictedAudienceFilter.AllMembers) return current == ViewerAllMembers;
            return filter != RestrictedAudienceFilter.SelectedRoles || current == ViewerSelectedRoles;
        }

        public static string AudienceLabel(int scope, IReadOnlyList<string> roleNames)
        {
            // An all-member scope gives one fixed text. Otherwise names are trimmed, blanks
            // dropped, duplicates removed ignoring case and sorted in the current culture, so "
            // Staff", "deacons", "staff" gives "deacons, Staff".
            if (NormalizeScope(scope) != ViewerSelectedRoles)
                return RestrictedDocumentText.Get("Restricted_AccessAll");

            var names = (roleNames ?? Array.Empty<string>())
                .Select(name => (name ?? string.Empty).Trim())
                .Where(name => name.Length > 0)
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
            // With no names left the admins-only text is shown, in line with CanView, where an
            // empty role list lets only admins in.
            if (names.Length == 0) return RestrictedDocumentText.Get("Restricted_AccessAdmins");
            return string.Join(", ", names);
        }

        public static string AccessLogDetail(int scope, IReadOnlyList<string> roleNames)
        {
            // The text from RestrictedDocumentText is formatted with the audience label as its
            // only argument.
            return string.Format(RestrictedDocumentText.Get("Restricted_AccessChanged"), AudienceLabel(scope, roleNames));
        }

        // Admins see everything. Others see all-member documents or need a role in the custom audience.
        public static bool CanView(RestrictedActor actor, RestrictedAccess access)
        {
            // Viewing ignores role grants and printing. A non-admin passes for an all-member
            // scope, or when their RoleId appears in ViewerRoleIds. A RoleId of 0 never matches,
            // and a null list counts as empty.
            if (actor == null || access == null || actor.UserId <= 0) return false;
            if (actor.IsAdmin) return true;

            if (NormalizeScope(access.ViewerScope) != ViewerSelectedRoles) return true;
            if (actor.RoleId <= 0) return false;
            foreach (int roleId in access.ViewerRoleIds ?? Array.Empty<int>())
                if (roleId == actor.RoleId) return true;
            return false;
        }

        public static bool CanManage(RestrictedActor actor, RestrictedAccess access)
        {
            // A grant must match the actor's role and have CanManage set; its CanView flag is not
            // read here. Where one role has several grants, any one allowing management is enough.
            if (actor == null || access == null || actor.UserId <= 0) return false;
            if (actor.IsAdmin) return true;
            if (actor.RoleId <= 0) return false;

            foreach (var grant in EffectiveGrants(access))
                if (grant.RoleId == actor.RoleId && grant.CanManage) return true;
            return false;
        }

        // A document may stay in its category; moving it to another needs a manage grant there.
        public static bool MayMoveTo(RestrictedActor actor, int fromCategoryId, int toCategoryId, IReadOnlyList<RestrictedGrant> toGrants)
        {
            // Staying in the same category passes without checking the actor at all. Otherwise
            // only the target's grants are tested, passed as category grants so that
            // EffectiveGrants picks them.
            return toCategoryId == fromCategoryId || CanManage(actor, new RestrictedAccess { CategoryGrants = toGrants });
        }

        public static bool CanEditCategory(RestrictedActor actor, IReadOnlyList<RestrictedGrant> grants)
        {
            // Actors with log access may edit any category; others need a manage grant in the
            // given list, and null counts as no grants.
            if (actor == null || actor.UserId <= 0) return false;
            if (actor.IsAdmin || actor.CanViewLog) return true;
            var access = new RestrictedAccess { CategoryGrants = grants ?? Array.Empty<RestrictedGrant>() };
            return CanManage(actor, access);
        }

        // A document's own printing setting wins over its category's.
        public static bool PrintingAllowed(RestrictedAccess access)
        {
            // A missing access record means no printing.
            if (access == null) return false;
            if (!access.OverridePrinting.HasValue) return access.CategoryPrinting;
            return access.OverridePrinting.Value;
        }

        public static bool DownloadAllowed(RestrictedActor actor, RestrictedAccess access)
        {
            // Download needs the same printing permission as print, so a document that may not be
            // printed may not be downloaded either.
            return CanView(actor, access) && PrintingAllowed(access);
        }

        public static bool Allows(RestrictedActor actor, RestrictedAccess access, string action)
        {
            // Empty or unknown actions return false. Upload, change and delete need both view and
            // manage rights, so a role holding a manage grant but left out of a selected-roles
            // audience is refused.
            string value = (action ?? string.Empty).Trim();
            if (value.Equals(ActionView, StringComparison.OrdinalIgnoreCase))
                return CanView(actor, access);
            if (value.Equals(ActionDownload, StringComparison.OrdinalIgnoreCase) ||
                value.Equals(ActionPrint, StringComparison.OrdinalIgnoreCase))
                return DownloadAllowed(actor, access);
            if (value.Equals(ActionUpload, StringComparison.OrdinalIgnoreCase) ||
                value.Equals(ActionChange, StringComparison.OrdinalIgnoreCase) ||
                value.Equals(ActionDelete, StringComparison.OrdinalIgnoreCase))
                return CanView(actor, access) && CanManage(actor, access);
            return false;
        }

        public static bool ReviewDue(DateTime? reviewOn, DateTime today)
        {
            // Only dates are compared, so a review set for today counts as due at any hour; no
            // date means never due.
            if (!reviewOn.HasValue) return false;
            return reviewOn.Value.Date <= today.Date;
        }

        public static string WatermarkLine(string name, DateTime when)
        {
            string who = (name ?? string.Empty).Trim();
            // A blank name falls back to a fixed placeholder. The line is the name, two spaces,
            // then the date as yyyy-MM-dd with the time dropped.
            if (who.Length == 0) who = "LorleVel";
            return who + "  " + when.ToString("yyyy-MM-dd");
        }

        // A category also appears when the actor may manage documents in it.
        public static bool CanSeeCategory(RestrictedActor actor, IReadOnlyList<RestrictedGrant> grants,
            bool hasVisibleDocument)
        {
            // Log-access holders see every category. Others see it if it holds a document they can
            // see, or if its grants let them manage in it.
            if (actor == null || actor.UserId <= 0) return false;
            if (actor.IsAdmin || actor.CanViewLog) return true;
            if (hasVisibleDocument) return true;
            var access = new RestrictedAccess { CategoryGrants = grants ?? Array.Empty<RestrictedGrant>() };
            return CanManage(actor, access);
        }
    }

    // A category and whether the current actor may edit it.
    public sealed class RestrictedCategoryRow
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
        public bool AllowPrinting { get; init; }
        public bool CanEdit { get; init; }
    }

    // A document as the vault lists it.
    public sealed class RestrictedDocumentRow
    {
        public int Id { get; init; }
        public int CategoryId { get; init; }
        public string CategoryName { get; init; } = "";
        public string Title { get; init; } = "";
        public string Notes { get; init; } = "";
        public string FileName { get; init; } = "";
        public string MimeType { get; init; } = "";
        public DateTime? ReviewOn { get; init; }
        /// <summary>
        /// A stored flag filled in by whoever builds the row; ReviewDue in the rules class gives
        /// the same answer from ReviewOn and a day.
        /// </summary>
        public bool ReviewDue { get; init; }
        public bool Watermark { get; init; }
        public bool OverrideAccess { get; init; }
        public bool? OverridePrinting { get; init; }
        public bool AllowPrinting { get; init; }
        public bool CanManage { get; init; }
        /// <summary>
        /// Defaults to the same text as RestrictedDocumentRules.Tag, so IsReservedTag matches it.
        /// </summary>
        public string Tag { get; init; } = "Restricted";
        public int CurrentVersion { get; init; }
        public int ViewerScope { get; init; }
        public IReadOnlyList<int> ViewerRoleIds { get; init; } = Array.Empty<int>();
        /// <summary>
        /// Defaults to an empty list, which AudienceLabel turns into the admins-only text for a
        /// selected-roles document.
        /// </summary>
        public IReadOnlyList<string> ViewerRoleNames { get; init; } = Array.Empty<string>();
    }
    // The editable values of a document.
    public sealed class RestrictedDocumentDraft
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
        public IReadOnlyList<RestrictedGrant> Grants { get; init; } = Array.Empty<RestrictedGrant>();
        public IReadOnlyList<int> ViewerRoleIds { get; init; } = Array.Empty<int>();
    }

    // One entry in the version history.
    public sealed class RestrictedVersionRow
    {
        public int Number { get; init; }
        public string FileName { get; init; } = "";
        public string MimeType { get; init; } = "";
        public long Size { get; init; }
        public DateTime UploadedAt { get; init; }
        public string UploadedBy { get; init; } = "";
    }

    // One line in the access log.
    public sealed class RestrictedAuditRow
    {
        public DateTime OccurredAt { get; init; }
        public string UserName { get; init; } = "";
        public string Action { get; init; } = "";
        public string DocumentTitle { get; init; } = "";
        public int Version { get; init; }
        public string Detail { get; init; } = "";
    }

    // A document file and its label for saving to disk.
    public sealed class RestrictedFileResult
    {
        /// <summary>
        /// Defaults to an empty array, so an unset result has zero bytes rather than null.
        /// </summary>
        public byte[] Data { get; init; } = Array.Empty<byte>();
        public string FileName { get; init; } = "";
        public string MimeType { get; init; } = "";
        public string Title { get; init; } = "";
        public bool Watermark { get; init; }
        public int Version { get; init; }
    }
}
