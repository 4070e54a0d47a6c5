/*
 * Holds four separate sets of integer ids, each created empty and exposed only through a getter,
 * so callers add to and read the same set instances.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Http;
using System.Text.Json;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
public sealed class PeopleCategoryIds
    {
        public HashSet<int> Visitors { get; } = new HashSet<int>();

        public HashSet<int> Prospects { get; } = new HashSet<int>();

        public HashSet<int> Unconfirmed { get; } = new HashSet<int>();

        public HashSet<int> Tagged { get; } = new HashSet<int>();
    }
}
