    using System;
    using System.Collections.Generic;

    namespace PrineZo
    {
        // One table's row counts on the source and the destination.
        public readonly record struct DatabaseTableCount(
            string Name,
            long SourceRows,
            long DestinationRows);

        // The result of comparing two database copies, one row per table.
        // CountsMatch holds when no problem was recorded.
        public sealed class DatabaseCopyReport
        {
            public IReadOnlyList<DatabaseTableCount> Tables { get; init; } = Array.Empty<DatabaseTableCount>();

            /// <summary>
            /// Null means the two copies matched; any text, even an empty string, counts as a
            /// mismatch.
            /// </summary>
            public string Problem { get; init; }

            /// <summary>
            /// This reads Problem alone; it never compares SourceRows with DestinationRows in
            /// Tables.
            /// </summary>
            public bool CountsMatch => Problem == null;
        }
    }
