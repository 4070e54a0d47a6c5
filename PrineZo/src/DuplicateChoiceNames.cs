/*
 * Converts between DuplicateChoice values and the captions shown for them, and supplies the text
 * describing what happened to a record. Parse is the inverse of Caption, ignoring case. Null or
 * unknown text, including "Skipped duplicate", parses to Skip. All lists the four captions, which
 * must stay spelled the same as the strings in Caption and Parse.
 */
using System;

namespace PrineZo
{
    public static class DuplicateChoiceNames
    {
        public static readonly string[] All = new string[] { "Skip", "Fill blanks only", "Overwrite", "Add as new" };

        public static string Caption(DuplicateChoice choice)
        {
            switch (choice)
            {
                case DuplicateChoice.FillBlanks:
                    return "Fill blanks only";
                case DuplicateChoice.Overwrite:
                    return "Overwrite";
                case DuplicateChoice.AddNew:
                    return "Add as new";
                default:
                    return "Skip";
            }
        }

        /// <summary>
        /// Matches Caption except for Skip, which reads as a past outcome.
        /// </summary>
        public static string WhatHappens(DuplicateChoice choice)
        {
            switch (choice)
            {
                case DuplicateChoice.FillBlanks:
                    return "Fill blanks only";
                case DuplicateChoice.Overwrite:
                    return "Overwrite";
                case DuplicateChoice.AddNew:
                    return "Add as new";
                default:
                    return "Skipped duplicate";
            }
        }

        /// <summary>
        /// Anything unmatched, including "Skip" itself, reaches the Skip fallback.
        /// </summary>
        public static DuplicateChoice Parse(string caption)
        {
            if (string.Equals(caption, "Fill blanks only", StringComparison.OrdinalIgnoreCase))
            {
                return DuplicateChoice.FillBlanks;
            }
            if (string.Equals(caption, "Overwrite", StringComparison.OrdinalIgnoreCase))
            {
                return DuplicateChoice.Overwrite;
            }
            if (string.Equals(caption, "Add as new", StringComparison.OrdinalIgnoreCase))
            {
                return DuplicateChoice.AddNew;
            }
            return DuplicateChoice.Skip;
        }
    }
}
