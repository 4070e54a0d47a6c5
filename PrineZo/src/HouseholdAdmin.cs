namespace PrineZo
{
    /// <summary>
    /// The household maintenance report's decisions, kept free of the controls
    /// that show them.
    /// </summary>
    public static class HouseholdAdmin
    {
        /// <summary>One row of the headcount inquiry: how many people a household holds.</summary>
        public readonly struct Headcount
        {
            public int FamilyId { get; init; }
            public int Members { get; init; }
        }

        /// <summary>
        /// A merge only makes sense between two real, distinct households. Selecting
        /// the same household twice, or either side missing, must disable the merge.
        /// </summary>
        public static bool CanMerge(int sourceId, int targetId)
        {
            // Example: (5, 5) and (0, 7) give false; (5, 7) gives true.
            return sourceId > 0 && targetId > 0 && sourceId != targetId;
        }

        /// <summary>
        /// Households with no one in them, from a headcount. These are what the
        /// merger leaves behind once it has reassigned the last of their people;
        /// Rock keeps the household row itself, which is why this report exists.
        /// </summary>
        public static System.Collections.Generic.List<int> EmptyFamilyIds(System.Collections.Generic.IEnumerable<Headcount>? rows)
        {
            // A null or empty headcount yields an empty list, never null.
            var ids = new System.Collections.Generic.List<int>();
            if (rows == null)
            {
                return ids;
            }

            foreach (var row in rows)
            {
                // Rows with a non-positive id are skipped even when their count is zero.
                if (row.FamilyId > 0 && row.Members == 0)
                {
                    ids.Add(row.FamilyId);
                }
            }
            return ids;
        }
    }
}
