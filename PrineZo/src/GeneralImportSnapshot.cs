/*
 * Holds the data gathered for a general import: duplicate keys, fund and class names, and per-key
 * field dictionaries whose outer keys match case-sensitively.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class GeneralImportSnapshot
    {
        public List<string> DuplicateKeys { get; } = new List<string>();

        public List<string> Funds { get; } = new List<string>();

        public List<string> Classes { get; } = new List<string>();

        public Dictionary<string, Dictionary<string, string>> Records { get; } =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
    }
}
