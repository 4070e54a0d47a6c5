using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Channels;

namespace PrineZo
{
    /// <summary>Where restic is, or that it is not there.</summary>
    public sealed class ResticLocation
    {
        /// <summary>Blank when restic was not found.</summary>
        public string ExecutablePath { get; init; } = string.Empty;

        public System.Collections.Generic.IReadOnlyList<string> Checked { get; init; } = Array.Empty<string>();

        /// <summary>The line about restic that belongs in the log.</summary>
        public string LogMessage { get; init; } = string.Empty;

        /// <summary>
        /// An empty path means restic was not found. Checked holds the paths that were tried.
        /// </summary>
        public bool Found => ExecutablePath.Length > 0;
    }
}
