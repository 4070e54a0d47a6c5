/*
 * Collects the labels of what a restore could not put back, in two lists: items missing from the
 * file and items that failed to apply. Blank labels are ignored, duplicates are kept once, and
 * insertion order is preserved. Describe turns the lists into one localized multi-line message.
 */
using PrineZo.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    // What a restore could not put back, reported in plain words rather
    // than arriving as a raw exception.
    public sealed class SettingsCarryReport
    {
        public List<string> Missing { get; } = new();

        public List<string> Failed { get; } = new();

        /// <summary>
        /// Complete means both lists are empty. An untouched report is therefore complete.
        /// </summary>
        public bool IsComplete => Missing.Count == 0 && Failed.Count == 0;

        public void AddMissing(string label)
        {
            // Contains compares with the default case-sensitive string equality, so "Key" and
            // "key" are two entries.
            if (!string.IsNullOrWhiteSpace(label) && !Missing.Contains(label)) Missing.Add(label);
        }

        public void AddFailed(string label)
        {
            if (!string.IsNullOrWhiteSpace(label) && !Failed.Contains(label)) Failed.Add(label);
        }

        /// <summary>
        /// With Missing = ["A"] and Failed empty, the result is the gaps heading, an empty line,
        /// the not-in-file heading and "• A", joined by Environment.NewLine.
        /// </summary>
        public string Describe()
        {
            if (IsComplete) return Strings.Get("SettingsFile_LoadedAll");

            var lines = new List<string> { Strings.Get("SettingsFile_LoadedWithGaps") };

            if (Missing.Count > 0)
            {
                lines.Add(string.Empty);
                lines.Add(Strings.Get("SettingsFile_NotInFile"));
                lines.AddRange(Missing.Select(item => "• " + item));
            }

            if (Failed.Count > 0)
            {
                lines.Add(string.Empty);
                lines.Add(Strings.Get("SettingsFile_CouldNotApply"));
                lines.AddRange(Failed.Select(item => "• " + item));
            }

            return string.Join(Environment.NewLine, lines);
        }
    }
}
