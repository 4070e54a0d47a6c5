using System;
using System.IO;
using System.Net.Sockets;

namespace PrineZo
{
    // Tells a dropped MySQL read, which may be retried, apart from a result that
    // simply lacks a column, which the caller should skip instead.
    public static class MysqlResultRead
    {
        public static bool ShouldRetry(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            // WhenAll's InnerExceptions carries the whole failed set.
            if (ex is AggregateException aggregate)
            {
                // An empty aggregate carries no evidence of a dropped read, so it is not retried.
                if (aggregate.InnerExceptions.Count == 0)
                {
                    return false;
                }

                foreach (Exception inner in aggregate.InnerExceptions)
                {
                    // Retries only when every inner failure is a dropped read; one ordinary error
                    // among them stops the retry.
                    if (!ShouldRetry(inner))
                    {
                        return false;
                    }
                }

                return true;
            }

            if (IsDroppedRead(ex))
            {
                return true;
            }

            // Walks the inner chain, so a dropped read wrapped in another exception still counts.
            return ShouldRetry(ex.InnerException);
        }

        // A genuine result shape rather than a lost connection; never retried.
        public static bool IsMissingResultColumn(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                // Aggregates are searched in full; any one missing-column inner is enough, unlike
                // ShouldRetry, which needs all of them.
                if (current is AggregateException aggregate)
                {
                    foreach (Exception inner in aggregate.InnerExceptions)
                    {
                        if (IsMissingResultColumn(inner))
                        {
                            return true;
                        }
                    }
                }

                // 1054: Unknown column in 'field list'.
                if (current is MySqlConnector.MySqlException db)
                {
                    if (db.Number == 1054)
                    {
                        return true;
                    }
                }

                // MySqlConnector throws this when a getter asks for a column the
                // result set does not carry.
                if (current is IndexOutOfRangeException index)
                {
                    string message = index.Message ?? string.Empty;
                    if (message.Contains("does not exist in the result set", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // First ordinal whose name matches, case insensitively. Returns -1 for a
        // missing or blank column so callers can skip the field instead of
        // guessing at ordinal 0.
        public static int IndexOf(int count, Func<int, string> nameAt, string column)
        {
            // A count of zero, a null name lookup, or an empty column name returns -1 without
            // calling nameAt.
            if (count <= 0 || nameAt == null || string.IsNullOrEmpty(column))
            {
                return -1;
            }

            for (int ordinal = 0; ordinal < count; ordinal++)
            {
                if (string.Equals(nameAt(ordinal), column, StringComparison.OrdinalIgnoreCase))
                {
                    return ordinal;
                }
            }

            return -1;
        }

        private static bool IsDroppedRead(Exception ex)
        {
            // MySqlConnector's text for a reader that died while draining.
            string message = ex.Message ?? string.Empty;
            // Message text is checked before the exception type, so a wrapper carrying this text
            // counts even if it is not a MySqlException.
            if (message.Contains("Failed to read the result set", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Reading from the stream has failed", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A MySQL error counts as a dropped read only when the connector calls
            // it transient or its number means the connection was lost.
            if (ex is MySqlConnector.MySqlException db)
            {
                if (db.IsTransient)
                {
                    return true;
                }

                switch (db.Number)
                {
                    case 1053: // ER_SERVER_SHUTDOWN, shut down mid-query
                    case 2006: // CR_SERVER_GONE_ERROR
                    case 2013: // CR_SERVER_LOST: connection lost during query
                    case 2055: // CR_SERVER_LOST_EXTENDED
                        return true;
                }

                // Any other MySQL error, such as 1054 for an unknown column, is a real failure and
                // not retried, even if its type would otherwise match below.
                return false;
            }

            // Socket, stream and timeout failures point at the connection, not the query.
            if (ex is IOException || ex is SocketException || ex is TimeoutException)
            {
                return true;
            }

            // Matched by type name rather than by type, so no reference to that connector type is
            // needed.
            return string.Equals(ex.GetType().Name, "MySqlEndOfStreamException", StringComparison.Ordinal);
        }
    }
}
