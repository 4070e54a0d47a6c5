using System;
using System.Collections.Generic;
namespace PrineZo
{
    // What auto-fill found for a name and email pair.
    public sealed class VbsMatch
    {
        public const string UseExisting = "match";
        public const string CreateNew   = "create";

        // The people found when more than one could be the person meant, so
        // somebody can pick instead of typing everything in again.
        public const string Choose = "choose";

        /// <summary>
        /// Defaults to creating a new person when nothing better is set.
        /// </summary>
        public string Action { get; init; } = CreateNew;
        public int PersonId { get; init; }
        public int HouseholdId { get; init; }
        /// <summary>
        /// Empty by default, so it can be read without a null check whatever the action.
        /// </summary>
        public IReadOnlyList<VbsPersonHit> Choices { get; init; } = Array.Empty<VbsPersonHit>();
    }
}
