using System.Data.Common;

namespace System.Data;

internal static class DbDataReaderIsDBNullName
{
    /// <summary>
    /// net48 lacks DbDataReader.IsDBNull(string name) (System.Data.DataReaderExtensions in .NET Core).
    /// </summary>
    public static bool IsDBNull(this DbDataReader reader, string name) => reader.IsDBNull(reader.GetOrdinal(name));
}
