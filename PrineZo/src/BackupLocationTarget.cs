using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One real folder for the copy step, plus every list row that points at it.
    /// </summary>
    public sealed class BackupLocationTarget
    {
        public BackupLocationTarget(BackupLocation location, string folder)
        {
            Location = location;
            // A null folder becomes empty, so comparisons never have to handle null.
            Folder = folder ?? string.Empty;
        }

        /// <summary>The first row for this folder.</summary>
        public BackupLocation Location { get; }
        public string Folder { get; }
        /// <summary>
        /// Other rows that name the same folder. They share one copy, and their results follow this
        /// target's result.
        /// </summary>
        public List<BackupLocation> Also { get; } = new List<BackupLocation>();
    }

    /// <summary>
    /// Who receives a finished backup.
    /// </summary>
    public sealed class BackupDistribution
    {
        public bool SavedIsManaged { get; set; }
        public List<BackupLocation> Succeeded { get; } = new List<BackupLocation>();
        public List<BackupLocationTarget> Copies { get; } = new List<BackupLocationTarget>();
        /// <summary>
        /// These are targets whose folder was not found. They sit apart from Copies.
        /// </summary>
        public List<BackupLocationTarget> Missing { get; } = new List<BackupLocationTarget>();
    }

    /// <summary>
    /// Paths that had a problem during a copy.
    /// </summary>
    public sealed class BackupCopyReport
    {
        public List<string> ProblemPaths { get; } = new List<string>();
        /// <summary>
        /// Any one problem path marks the whole copy as having a problem.
        /// </summary>
        public bool HasProblem => ProblemPaths.Count > 0;
    }
}
