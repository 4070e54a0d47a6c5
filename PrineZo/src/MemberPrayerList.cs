/*
 * A named prayer list holding its request strings, a kind and an id; Requests stays mutable after
 * init.
 */
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class MemberPrayerList
    {
        public string Name { get; init; } = string.Empty;
        public List<string> Requests { get; } = new();
        public MemberPrayerListKind Kind { get; init; }
        public int Id { get; init; }
    }
}
